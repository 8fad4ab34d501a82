using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Core.Infrastructure.Configuration;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.ServicesHost;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Hosting;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.Diagnostics;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices.Components;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.WorkerDevices;
using RentaRel.BusinessPlatform.Workflow.Services.Runtime;
using RentaRel.Framework;
using RentaRel.VersionServer;
using RentaRel.WorkflowStateMachine;
using ZeroMQ;

namespace RentaRel.Tests.RentaRelBusinessPlatformWorkflow
{
  /// <summary>
  /// A services host and a worker in this process, joined over tcp on 127.0.0.1, wired as NLBServiceComponent and
  /// NLBWorkflowComponent wire them (the host without the services host's own client device, whose in-process endpoint
  /// is the worker's here).
  /// </summary>
  internal sealed class NlbTestNetwork : IDisposable
  {
    /// <summary>
    /// Devices in start order. Dispose reverses the list, so the worker side closes first and the
    /// host broker last.
    /// </summary>
    private readonly List<IDisposable> m_devices = new List<IDisposable>();

    /// <summary>
    /// a_heartBeatInterval reaches only the worker's component configuration. The host
    /// configuration keeps its fixed interval of 1.
    /// </summary>
    public NlbTestNetwork(int a_port, int a_heartBeatInterval = 1)
    {
      Configuration = new TestComponentConfiguration("tcp://127.0.0.1:" + a_port, a_heartBeatInterval);
      // One context serves all seven devices, and it is also registered in ObjectBuilder.
      var context = ZmqContext.Create();
      ObjectBuilder.RegisterInstance(context);

      // The worker: its runtime (running), its identity and the task services NLBWorkflowComponent registers.
      var runtimeConfiguration = new TestRuntimeConfiguration();
      ObjectBuilder.RegisterInstance<IWorkflowRuntimeConfiguration>(runtimeConfiguration);
      Runtime = new WorkflowRuntime(new SmartWorkflowSchedulerService(runtimeConfiguration), new DiagnosticService());
      // The runtime is started before any device exists that could hand it work.
      Runtime.StartRuntime();
      ObjectBuilder.RegisterInstance<IWorkflowRuntime>(Runtime);
      WorkerInfo = new WorkerInfoService(Runtime, new TestWorkerConfiguration());
      ObjectBuilder.RegisterInstance<IComponentInfoService>(WorkerInfo);
      ObjectBuilder.RegisterInstance<IComponentConfiguration>(Configuration);
      ObjectBuilder.RegisterType<RentaRel.BusinessPlatform.Core.Infrastructure.Communication.IMessageSender, RentaRel.BusinessPlatform.Core.Infrastructure.Communication.MessageSender>();
      ObjectBuilder.RegisterType<ITaskMessageReportService, TaskMessageReportService>();
      // Registered as a singleton, so the WorkerDevice and the TaskMessageHandlerService below,
      // which each resolve ITaskCollectionService, share one collection.
      ObjectBuilder.RegisterType<ITaskCollectionService, TaskCollectionService>(Scope.Singleton);
      ObjectBuilder.RegisterType<ITaskLockService, TaskLockService>();
      ObjectBuilder.RegisterType<ITaskPersister, TaskPersister>();
      ObjectBuilder.RegisterType<ITaskManager, DefaultTaskManager>();
      ObjectBuilder.RegisterType<ITaskCloseService, TaskCloseService>();

      // What a new worker's registration asks of the services host: the expired activations to hand out (the
      // plain persister, which has none).
      ObjectBuilder.RegisterType<IWorkflowActivationRequestPersister, WorkflowActivationRequestPersister>();
      // The activator is a composite over an in-memory version server and an empty map of inner
      // activators.
      ObjectBuilder.RegisterFactory<IWorkflowActivator>(c => new WorkflowCompositeActivator(new InMemoryVersionServer(),
        new Dictionary<Tuple<WorkflowInvokeType, string>, IWorkflowActivator>()));

      // The services host.
      var hostConfiguration = new TestServicesHostConfiguration("tcp://127.0.0.1:" + a_port);
      // Host side: the broker, plus the queue, components and heartbeat devices built on it.
      HostBroker = new ServicesHostBroker(context, hostConfiguration);
      // HeartBeatService is given the worker's component configuration, not the host's.
      HeartBeatService = new HeartBeatService(Configuration);
      var queue = new PriorityQueueDevice(context, HostBroker, new DiagnosticService());
      var components = new ComponentsDevice(context, HostBroker);
      var heartBeat = new HeartBeatComponentsDevice(context, HostBroker, HeartBeatService);

      // The worker's devices.
      var broker = new ComponentBroker(context, Configuration, WorkerInfo);
      var workerHeartBeat = WorkerHeartBeat = new HeartBeatDevice(context, broker, Configuration);
      // The handler service gets the same task collection as the worker device, through the
      // singleton registration above.
      var worker = new WorkerDevice(broker, Configuration, ObjectBuilder.GetInstance<ITaskCollectionService>(),
        new TaskMessageHandlerService(WorkerInfo, ObjectBuilder.GetInstance<ITaskLockService>(), ObjectBuilder.GetInstance<ITaskCloseService>(),
          ObjectBuilder.GetInstance<ITaskCollectionService>()));

      // Start order runs from the host broker and its devices to the worker's broker, heartbeat
      // and worker device.
      foreach (var device in new ZeroMQ.Devices.IDevice[] { HostBroker, queue, components, heartBeat, broker, workerHeartBeat, worker })
      {
        device.Start();
        m_devices.Add(device);
      }

      Context = context;
    }

    public ZmqContext Context { get; }

    public TestComponentConfiguration Configuration { get; }

    public WorkflowRuntime Runtime { get; }

    public WorkerInfoService WorkerInfo { get; }

    public ServicesHostBroker HostBroker { get; }

    public HeartBeatService HeartBeatService { get; }

    public HeartBeatDevice WorkerHeartBeat { get; }

    public void Dispose()
    {
      // Stops devices in the opposite order to their start: worker device first, host broker last.
      m_devices.Reverse();
      foreach (var device in m_devices)
        device.Dispose();
    }
  }

  /// <summary>
  /// Worker-side configuration: the address and heartbeat interval are chosen per network, while
  /// the request timeout (2), liveness (3) and task ownership time (30) are fixed.
  /// </summary>
  internal sealed class TestComponentConfiguration : IComponentConfiguration
  {
    public TestComponentConfiguration(string a_address, int a_heartBeatInterval)
    {
      ServicesHostAddress = a_address;
      HeartBeatInterval = a_heartBeatInterval;
    }

    public string ServicesHostAddress { get; }

    public int RequestTimeout => 2;

    public int HeartBeatLivness => 3;

    public int HeartBeatInterval { get; }

    public int TaskOwnershipTime => 30;
  }

  /// <summary>
  /// Host-side configuration: only the address varies, with liveness fixed at 3 and interval at 1.
  /// </summary>
  internal sealed class TestServicesHostConfiguration : IServicesHostConfiguration
  {
    public TestServicesHostConfiguration(string a_address)
    {
      Address = a_address;
    }

    public string Address { get; }

    public int HeartBeatLivness => 3;

    public int HeartBeatInterval => 1;
  }

  /// <summary>
  /// Limits the runtime to four workflows, both running and loaded.
  /// </summary>
  internal sealed class TestRuntimeConfiguration : IWorkflowRuntimeConfiguration
  {
    public int MaxWorkflows => 4;

    public int MaxLoadedWorkflows => 4;
  }

  internal sealed class TestWorkerConfiguration : IWorkerConfiguration
  {
    /// <summary>
    /// No worker name is set. The activation-request test also passes this configuration to its
    /// persister.
    /// </summary>
    public string WorkerName => null;
  }
}
