using System;
using System.Linq;
using System.Threading;
using RentaRel.BusinessPlatform.Core.Infrastructure.Communication.Messages;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.ServicesHost;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.Diagnostics;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.WorkerDevices;
using RentaRel.Framework;
using Xunit;
using ZeroMQ;

namespace RentaRel.Tests.RentaRelBusinessPlatformWorkflow
{
  /// <summary>
  /// The load-balanced network: a client's task goes to the services host over tcp, a worker takes it from the
  /// host's queue, handles it and its answer comes back to the client; the worker keeps its registration alive by
  /// heartbeat.
  /// </summary>
  [Collection("ObjectBuilder")]
  public class NlbTests
  {
    [Fact]
    public void WorkerAnswersClientsTaskThroughServicesHost() => IsolatedDomain.Run(WorkerAnswersClientsTaskThroughServicesHostIn);

    private static void WorkerAnswersClientsTaskThroughServicesHostIn()
    {
      using (var network = new NlbTestNetwork(5781))
      {
        ObjectBuilder.RegisterType<ITaskMessageHandler, PingHandler>("String");

        using (var client = network.Context.CreateInternalSocket(ZeroMQ.SocketType.DEALER, "ComponentBroker"))
        {
          var task = new TaskMessage { Object = "ping", UserId = "u1", WorkflowInstanceId = Guid.NewGuid() };
          task.ClientAddress = client.Identity.GetString();

          // The worker has to be registered with the host before its requests are served.
          Envelope answer = null;
          for (var i = 0; i < 20 && answer == null; i++)
          {
            client.SendEnvelope(new Envelope(task));
            answer = client.ReceiveEnvelope(TimeSpan.FromSeconds(1));
          }

          var done = Assert.IsType<TaskDoneMessage>(answer?.Message);
          Assert.Equal(task.WorkflowInstanceId, done.TaskMessage.WorkflowInstanceId);
          Assert.Equal("ping handled", PingHandler.Handled);
        }
      }
    }

    [Fact]
    public void WorkerRegistersAndStaysAliveByHeartbeat() => IsolatedDomain.Run(WorkerRegistersAndStaysAliveByHeartbeatIn);

    private static void WorkerRegistersAndStaysAliveByHeartbeatIn()
    {
      using (var network = new NlbTestNetwork(5782))
      {
        var address = network.WorkerInfo.ComponentInfo.Address;
        for (var i = 0; i < 50 && !network.HeartBeatService.UpdateComponentTimer(address); i++)
          Thread.Sleep(100);

        // With a one-second interval and liveness 3 a silent worker would be dropped within about four seconds.
        Thread.Sleep(5000);
        Assert.True(network.HeartBeatService.UpdateComponentTimer(address));
      }
    }

    [Fact]
    public void WorkerWhoseHeartbeatStopsIsDroppedAsDead() => IsolatedDomain.Run(WorkerWhoseHeartbeatStopsIsDroppedAsDeadIn);

    private static void WorkerWhoseHeartbeatStopsIsDroppedAsDeadIn()
    {
      using (var network = new NlbTestNetwork(19310))
      {
        var address = network.WorkerInfo.ComponentInfo.Address;
        for (var i = 0; i < 50 && !network.HeartBeatService.UpdateComponentTimer(address); i++)
          Thread.Sleep(100);

        network.WorkerHeartBeat.Close();

        // With a one-second interval and liveness 3 the silent worker is dropped within about four seconds.
        Thread.Sleep(5000);
        Assert.False(network.HeartBeatService.UpdateComponentTimer(address));
      }
    }

    [Fact]
    public void WorkerIsGivenNoMoreTasksThanItsFreeSlots() => IsolatedDomain.Run(WorkerIsGivenNoMoreTasksThanItsFreeSlotsIn);

    private static void WorkerIsGivenNoMoreTasksThanItsFreeSlotsIn()
    {
      var context = ZmqContext.Create();
      using (var broker = new ServicesHostBroker(context, new TestServicesHostConfiguration("tcp://127.0.0.1:19311")))
      using (var queue = new PriorityQueueDevice(context, broker, new DiagnosticService()))
      {
        broker.Start();
        queue.Start();
        using (var worker = queue.CreateSocketConnection())
        {
          worker.SendEnvelope(new Envelope(new RegisterComponentMessage
          {
            ComponentInfo = new ComponentInfo { Name = worker.Identity.GetString(), ComponentType = ComponentType.Worker }
          }));
          for (var i = 0; i < 3; i++)
            worker.SendEnvelope(new Envelope(new TaskMessage { Object = "ping", Priority = Priority.Normal, WorkflowInstanceId = Guid.NewGuid() }));
          for (var i = 0; i < 50 && queue.Tasks.Count() < 3; i++)
            Thread.Sleep(100);

          // One free slot: one task goes to the worker, the other two wait.
          worker.SendEnvelope(new Envelope(new TaskRequestMessage { AvailableSlots = 1 }));
          for (var i = 0; i < 50 && queue.Tasks.Count() == 3; i++)
            Thread.Sleep(100);
          Assert.Equal(2, queue.Tasks.Count());
        }
      }
    }

    /// <summary>
    /// Answers a "ping" task: reports it done to the services host.
    /// </summary>
    private sealed class PingHandler : ITaskMessageHandler
    {
      public static string Handled;

      private readonly ITaskMessageReportService m_reportService;

      public PingHandler(ITaskMessageReportService a_reportService)
      {
        m_reportService = a_reportService;
      }

      public void Handle(TaskMessage a_taskMessage)
      {
        Handled = a_taskMessage.Object + " handled";
        m_reportService.ReportTaskCompleted(a_taskMessage);
      }
    }
  }
}
