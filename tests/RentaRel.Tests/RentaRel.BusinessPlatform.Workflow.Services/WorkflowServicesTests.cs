/*
 * Each test runs its static body through IsolatedDomain.Run and calls one workflow service facade
 * directly. Most of them use a ServicesLayer, which registers itself as the task manager and
 * persister. The tasks a service sends are then found again by instance id through the host's
 * ReportsOf, and the test checks their type, priority, user and message parameters. The
 * definition-info and tracking tests read against the version the host has deployed. The tracking
 * test uses a bare WorkflowTestHost, runs one instance in-process through a user action, and
 * removes it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Guts;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Operations;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.Activities;
using RentaRel.BusinessPlatform.Workflow.Services.Activation.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.Communication;
using RentaRel.BusinessPlatform.Workflow.Services.Debugger;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Impl;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using Xunit;

namespace RentaRel.Tests.RentaRelBusinessPlatformWorkflow
{
  /// <summary>
  /// The workflow services of the services layer (WorkflowServicesComponent's WCF services), called as their hosts
  /// call them: what they start or order goes as tasks to the component broker, what they read comes from the
  /// workflow tables and the version server.
  /// </summary>
  [Collection("ObjectBuilder")]
  public class WorkflowServicesTests
  {
    [Fact]
    public void RuntimeCommunicationSendsActivationsWithTheirPriority() => IsolatedDomain.Run(RuntimeCommunicationSendsActivationsWithTheirPriorityIn);

    private static void RuntimeCommunicationSendsActivationsWithTheirPriorityIn()
    {
      using (var host = new ServicesLayer())
      {
        // The ids come back in the order of the starts. The first start is high priority and
        // carries Amount = 1; the second only names the version, so ids[0] maps to Normal and
        // ids[1] to Low.
        var ids = new WorkflowRuntimeCommunicationService().StartWorkflowsAsync(new[]
        {
          new StartWorkflowData { VersionId = host.VersionId, HighPriority = true, Parameters = new Dictionary<string, object> { ["Amount"] = 1 } },
          new StartWorkflowData { VersionId = host.VersionId }
        }, "u1");

        // Answered in the order of the starts: a high priority start goes as normal, the others as low.
        Assert.Equal(new[] { Priority.Normal, Priority.Low }, ids.Select(id => ActivationTask(host, id).Priority).ToArray());
        // The cast fails the test if the activation task carries any other message type.
        var first = (WorkflowActivationRequestMessage)ActivationTask(host, ids[0]).Object;
        Assert.Equal(host.VersionId, first.Parameters.VersionId);
        Assert.Equal("u1", first.Parameters.UserId);
        // The argument reaches the activation parameters' Data under the same key with the same
        // boxed int value.
        Assert.Equal(1, first.Parameters.Data["Amount"]);
      }
    }

    [Fact]
    public void RuntimeCommunicationStartsNothingWhenOneStartLacksItsVersion() => IsolatedDomain.Run(RuntimeCommunicationStartsNothingWhenOneStartLacksItsVersionIn);

    private static void RuntimeCommunicationStartsNothingWhenOneStartLacksItsVersionIn()
    {
      using (var host = new ServicesLayer())
      {
        // The second start has no VersionId. The whole call must throw, even though the first
        // start is valid.
        var e = Assert.Throws<ArgumentException>(() => new WorkflowRuntimeCommunicationService().StartWorkflowsAsync(new[]
        {
          new StartWorkflowData { VersionId = host.VersionId }, new StartWorkflowData()
        }, "u1"));
        // ParamName must name the missing property itself, not the array argument.
        Assert.Equal("VersionId", e.ParamName);
        // The predicate matches every task, so an empty result proves the valid first start was
        // not sent either. All starts are therefore checked before any task goes out.
        Assert.Empty(host.Host.ReportsOf<TaskMessage>(t => true));
      }
    }

    [Fact]
    public void InstanceOperationsSendOneTaskAnInstanceAsTheCaller() => IsolatedDomain.Run(InstanceOperationsSendOneTaskAnInstanceAsTheCallerIn);

    private static void InstanceOperationsSendOneTaskAnInstanceAsTheCallerIn()
    {
      using (var host = new ServicesLayer())
      {
        var ids = new[] { Guid.NewGuid(), Guid.NewGuid() };
        // The caller is set through IUserManager and not passed to the service, yet every task
        // must carry this id as its UserId.
        ObjectBuilder.GetInstance<IUserManager>().EstablishUserInfo(new UserInfo { ID = "operator" });

        ObjectBuilder.GetInstance<IWorkflowInstanceOperationsService>().StopWorkflowInstances(ids);

        foreach (var id in ids)
        {
          // Single also fails if an instance got no task or more than one, so each instance yields
          // exactly one stop task.
          var task = host.Host.ReportsOf<TaskMessage>(t => t.WorkflowInstanceId == id).Single();
          Assert.IsType<StopWorkflowInstanceMessage>(task.Object);
          Assert.Equal(TaskType.StopWorkflowInstance, task.TaskType);
          Assert.Equal("operator", task.UserId);
        }
      }
    }

    [Fact]
    public void DefinitionInfoGivesTheDefinitionsArguments() => IsolatedDomain.Run(DefinitionInfoGivesTheDefinitionsArgumentsIn);

    private static void DefinitionInfoGivesTheDefinitionsArgumentsIn()
    {
      using (var host = new ServicesLayer())
      {
        // The test definition has exactly one input argument, Amount of type int, and no outputs.
        var info = new WorkflowDefinitionInfoService().GetInfo(host.VersionId);

        // Assert.Single returns the only element and fails on zero or several.
        var amount = Assert.Single(info.InputParameters);
        Assert.Equal("Amount", amount.Name);
        Assert.Equal(typeof(int), amount.Type);
        Assert.Empty(info.OutputParameters);
      }
    }

    [Fact]
    public void DebuggerSendsTheActivationOfANewInstance() => IsolatedDomain.Run(DebuggerSendsTheActivationOfANewInstanceIn);

    private static void DebuggerSendsTheActivationOfANewInstanceIn()
    {
      using (var host = new ServicesLayer())
      {
        // CreateNewForDebugging returns the new instance's id, and that id is the key of its
        // activation task.
        var id = new WorkflowDebuggerService().CreateNewForDebugging(host.VersionId, "u1");

        var parameters = ((WorkflowActivationRequestMessage)ActivationTask(host, id).Object).Parameters;
        Assert.Equal(host.VersionId, parameters.VersionId);
        Assert.Equal("u1", parameters.UserId);
      }
    }

    [Fact]
    public void TrackingMonitorGivesTheStepsOfAnInstance() => IsolatedDomain.Run(TrackingMonitorGivesTheStepsOfAnInstanceIn);

    private static void TrackingMonitorGivesTheStepsOfAnInstanceIn()
    {
      // No ServicesLayer here, so activation and user actions run in-process against the host
      // instead of going out as tasks.
      using (var host = new WorkflowTestHost())
      {
        var instanceId = Guid.NewGuid();
        try
        {
          ObjectBuilder.GetInstance<IWorkflowActivator>().Activate(new WorkflowActivationParameters(instanceId, host.VersionId, "u1",
            WorkflowInvokeType.InProc, Priority.Normal, null));
          // The action is sent only once the instance reports Waiting; otherwise it could arrive
          // before the instance waits for it.
          WorkflowRuntimeTests.WaitForState(instanceId, "Waiting", host);
          // The user action and the tracking reads share one scoped data context.
          using (SimpleDataContextManager.CreateScoped())
          {
            var userAction = ObjectBuilder.GetInstance<IWorkflowUserAction>();
            // The ticket is read just before sending, because the action has to present the
            // instance's current ticket.
            userAction.SendUserAction(instanceId, WorkflowInvokeType.InProc, userAction.GetActionTicket(instanceId), "approve", "u1");

            // The events come keyed by execution number (0 for the start, 1 for the action), each
            // with its list of steps. The null arguments set no filter.
            var events = new WorkflowTrackingMonitorService().GetEvents(instanceId, null, null);

            // Each run of the instance (its start, then the action) with its steps.
            Assert.Equal(new[] { "0:Waiting", "1:Approved" }, events.OrderBy(r => r.Key).Select(r => r.Key + ":" + r.Value.Single().Operation).ToArray());
            Assert.Equal("Approved", new WorkflowTrackingMonitorService().GetExecutionEvents(instanceId, 1, null).Single().Operation);
            // An unknown instance gives an empty result rather than an error.
            Assert.Empty(new WorkflowTrackingMonitorService().GetEvents(Guid.NewGuid(), null, null));
          }
        }
        finally
        {
          // Runs in finally, so the instance's rows are removed even when an assertion fails.
          host.Clean(instanceId);
        }
      }
    }

    /// <summary>
    /// Finds an instance's activation task. Single fails the test if there is none or more than
    /// one.
    /// </summary>
    private static TaskMessage ActivationTask(ServicesLayer a_host, Guid a_instanceId) =>
      a_host.Host.ReportsOf<TaskMessage>(t => t.WorkflowInstanceId == a_instanceId && t.Object is WorkflowActivationRequestMessage).Single();

    /// <summary>
    /// The services layer's registrations over a workflow test host: the Guts module's users, and activation and user
    /// actions sent as tasks (WorkflowServicesComponent). The task table's statements are SQL Server's: the tasks are
    /// kept nowhere.
    /// </summary>
    private sealed class ServicesLayer : IDisposable, ITaskManager, ITaskPersister
    {
      /// <summary>
      /// The host is built first. The Guts services component is initialized next, and then the
      /// remote activator and user action. Those two hand their work over as tasks, which reach
      /// this object because it is registered as both ITaskManager and ITaskPersister.
      /// </summary>
      public ServicesLayer()
      {
        Host = new WorkflowTestHost();
        new GutsServicesComponent().Initialize();
        ObjectBuilder.RegisterType<IWorkflowActivator, WorkflowRemoteActivator>();
        ObjectBuilder.RegisterType<IWorkflowUserAction, WorkflowRemoteUserAction>();
        ObjectBuilder.RegisterInstance<ITaskManager>(this);
        ObjectBuilder.RegisterInstance<ITaskPersister>(this);
      }

      public WorkflowTestHost Host { get; }

      public Guid VersionId => Host.VersionId;

      /// <summary>
      /// Only the host owns resources. The registrations are not undone here.
      /// </summary>
      public void Dispose() => Host.Dispose();

      public void SaveTask(TaskMessage a_task) { }

      public void CancelTask(TaskMessage a_task) { }

      public void CloseTask(TaskMessage a_task) { }

      /// <summary>
      /// Reports every save as accepted, with zero active tasks.
      /// </summary>
      public bool SaveTask(TaskMessage a_message, out int a_activeTask) { a_activeTask = 0; return true; }

      public void UpdateClient(TaskMessage a_message) { }

      /// <summary>
      /// Never reports an existing task for any instance.
      /// </summary>
      public bool TaskExists(Guid a_workflowInstanceId) => false;

      public void UpdateStatus(TaskMessage a_message) { }

      /// <summary>
      /// Always answers with an empty list, whatever the client address.
      /// </summary>
      public IEnumerable<TaskMessage> GetTasks(string a_clientAddress = null) => new TaskMessage[0];
    }
  }
}
