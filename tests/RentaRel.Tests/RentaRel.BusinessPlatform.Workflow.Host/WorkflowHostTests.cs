/*
 * Runs the workflow host's start and its task handling against a test host with a workflow runtime
 * and database. The start and the runtime limits are reached by reflection on the host assembly's
 * non-public types. Each runtime test builds a WorkflowTestHost, replaces the task manager with
 * TaskRecorder, registers the task handlers as the host does and builds the worker's dispatcher.
 * It then hands the dispatcher task messages and reads the outcome from the recorder, the host's
 * reports and the database. WaitForState polls the database because instances advance on the
 * runtime's own schedule, and every test cleans its instances in finally.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.Linq;
using System.Reflection;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.DataModule.DataAccess.Impl;
using RentaRel.BusinessPlatform.Guts;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Activities;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Host.Runtime;
using RentaRel.BusinessPlatform.Workflow.Runtime;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.Activation.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.Activities.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.Exceptions;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.WorkerDevices;
using RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages;
using RentaRel.Framework;
using RentaRel.Framework.Composition;
using RentaRel.Framework.Composition.Configuration;
using RentaRel.Framework.Composition.ServiceLocation;
using RentaRel.Framework.Data;
using RentaRel.Tests.RentaRelBusinessPlatformWorkflow;
using RentaRel.VersionServer;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Exceptions;
using Topshelf;
using Xunit;

namespace RentaRel.Tests.WorkflowHost
{
  /// <summary>
  /// The workflow host (RentaRel.BusinessPlatform.Workflow.Host): its start stops at the licence check; behind the check, the task message handlers it
  /// registers run the worker's tasks on the workflow runtime, and its runtime limits follow the per-core rule.
  /// </summary>
  [Collection("ObjectBuilder")]
  public class WorkflowHostTests
  {
    /// <summary>
    /// Assembly name that qualifies the host's type names for Type.GetType.
    /// </summary>
    private const string HostAssembly = "RentaRel.BusinessPlatform.Workflow.Host";

    [Fact]
    public void StartStopsAtLicenceCheck()
    {
      // Passing true makes a missing host type fail the test at once instead of returning null.
      var program = Type.GetType("RentaRel.BusinessPlatform.Workflow.Host.Program, " + HostAssembly, true);
      // BeforeStarting is private and static, so it is invoked with a null target.
      var beforeStarting = program.GetMethod("BeforeStarting", BindingFlags.NonPublic | BindingFlags.Static);
      var context = new StartContext();

      // Reflection wraps the method's exception in TargetInvocationException; the licence refusal
      // is its inner exception.
      var e = Assert.Throws<TargetInvocationException>(() => beforeStarting.Invoke(null, new object[] { context }));

      var refusal = Assert.IsType<LicenseException>(e.InnerException);
      // The refusal's message names 'ServiceHost' in quotes.
      Assert.Contains("'ServiceHost'", refusal.Message);
      // The host asked for its extra start time first; the start did not get as far as the configuration check.
      Assert.Equal(TimeSpan.FromSeconds(60), context.AdditionalTime);
      // Refusing by exception does not go through CancelStart.
      Assert.False(context.Cancelled);
    }

    /// <summary>
    /// Each runtime test runs through IsolatedDomain.Run, with its work in the matching method
    /// whose name ends in In.
    /// </summary>
    [Fact]
    public void ActivationAndUserActionTasksRunOnTheRuntime() => IsolatedDomain.Run(ActivationAndUserActionTasksRunOnTheRuntimeIn);

    private static void ActivationAndUserActionTasksRunOnTheRuntimeIn()
    {
      using (var host = new WorkflowTestHost())
      {
        // The recorder replaces the task manager before any task is handled, so every close is
        // recorded.
        var tasks = TaskRecorder.Register();
        PrepareActivityServices();
        // The dispatcher comes last because it resolves its services from the registry at the
        // moment it is built.
        var handlers = CreateHandlerService(host);
        var instanceId = Guid.NewGuid();
        try
        {
          // The activation carries the instance id, the test host's version, user u1, a remote
          // invoke, normal priority and one input variable, Amount = 7.
          var parameters = new WorkflowActivationParameters(instanceId, host.VersionId, "u1", WorkflowInvokeType.Remote, Priority.Normal,
            new Dictionary<string, object> { ["Amount"] = 7 });
          // The task's user and instance id repeat those of the activation parameters.
          var activation = new TaskMessage { Object = new WorkflowActivationRequestMessage { Parameters = parameters }, UserId = "u1", WorkflowInstanceId = instanceId };
          // Each handling runs inside its own scoped data context, which is disposed as soon as
          // the task returns.
          using (SimpleDataContextManager.CreateScoped())
            handlers.HandleMessage(activation);

          // The task is already closed as completed when HandleMessage returns, but the instance's
          // state is polled because it is reached later.
          Assert.Equal(TaskStatus.Completed, tasks.StatusOf(activation));
          WaitForState(instanceId, "Waiting");

          var userAction = ObjectBuilder.GetInstance<IWorkflowUserAction>();
          TaskMessage approve;
          using (SimpleDataContextManager.CreateScoped())
          {
            // The approval carries the instance's current action ticket, read in the same data
            // scope, and runs at immediate priority.
            approve = new TaskMessage
            {
              Object = new WorkflowUserActionRequestMessage { Ticket = userAction.GetActionTicket(instanceId), ActionCode = "approve" },
              UserId = "u1",
              WorkflowInstanceId = instanceId,
              Priority = Priority.Immediate
            };
            handlers.HandleMessage(approve);
          }

          Assert.Equal(TaskStatus.Completed, tasks.StatusOf(approve));
          // Approving moves the instance to the Approved state.
          Assert.Equal("Approved", WorkflowDatabase.Scalar("SELECT WI_CURRENT_STATE FROM WORKFLOW_INSTANCE WHERE WI_INSTANCE_ID=@p0", instanceId));
          // Two tracking rows remain for the instance after the activation and the approval; the
          // count comes back as a long.
          Assert.Equal(2L, WorkflowDatabase.Scalar("SELECT COUNT(*) FROM WORKFLOW_TRACKING WHERE WT_INSTANCE_ID=@p0", instanceId));

          // Both tasks were reported done to the component broker.
          Assert.Equal(2, host.ReportsOf<TaskDoneMessage>(r => r.TaskMessage.WorkflowInstanceId == instanceId).Length);
        }
        finally
        {
          // Clean runs for the instance even when an assertion has failed.
          host.Clean(instanceId);
        }
      }
    }

    [Fact]
    public void FaultyTasksAreClosedAsErrors() => IsolatedDomain.Run(FaultyTasksAreClosedAsErrorsIn);

    private static void FaultyTasksAreClosedAsErrorsIn()
    {
      using (var host = new WorkflowTestHost())
      {
        var tasks = TaskRecorder.Register();
        PrepareActivityServices();
        var handlers = CreateHandlerService(host);
        var instanceId = Guid.NewGuid();
        try
        {
          // An activation without an instance.
          var noInstance = new TaskMessage
          {
            Object = new WorkflowActivationRequestMessage
            {
              Parameters = new WorkflowActivationParameters(Guid.Empty, host.VersionId, "u1", WorkflowInvokeType.Remote, Priority.Normal, null)
            }
          };
          // An activation with an empty instance id, and with no user or instance id on the task,
          // is closed as an error instead of being thrown out of HandleMessage.
          handlers.HandleMessage(noInstance);
          Assert.Equal(TaskStatus.Error, tasks.StatusOf(noInstance));

          // An action the state does not have.
          using (SimpleDataContextManager.CreateScoped())
            ObjectBuilder.GetInstance<IWorkflowActivator>().Activate(new WorkflowActivationParameters(instanceId, host.VersionId, "u1",
              WorkflowInvokeType.InProc, Priority.Normal, null));
          // This instance is activated directly in-process rather than through a task, so only the
          // faulty action passes through the dispatcher.
          WaitForState(instanceId, "Waiting");

          TaskMessage archive;
          using (SimpleDataContextManager.CreateScoped())
          {
            archive = new TaskMessage
            {
              Object = new WorkflowUserActionRequestMessage { Ticket = ObjectBuilder.GetInstance<IWorkflowUserAction>().GetActionTicket(instanceId), ActionCode = "archive" },
              UserId = "u1",
              WorkflowInstanceId = instanceId,
              Priority = Priority.Immediate
            };
            handlers.HandleMessage(archive);
          }

          Assert.Equal(TaskStatus.Error, tasks.StatusOf(archive));
          // A failed action leaves the instance at its state.
          Assert.Equal("Waiting", WorkflowDatabase.Scalar("SELECT WI_CURRENT_STATE FROM WORKFLOW_INSTANCE WHERE WI_INSTANCE_ID=@p0", instanceId));

          // Both failures were reported with their reasons.
          Assert.Single(host.ReportsOf<InvalidTaskMessage>(r => r.TaskMessage.WorkflowInstanceId == Guid.Empty));
          // The failure for this instance names the unknown action in its error message; the empty
          // activation's failure is told apart by its empty instance id.
          Assert.Contains("archive", host.ReportsOf<InvalidTaskMessage>(r => r.TaskMessage.WorkflowInstanceId == instanceId).Single().ErrorMessage);
        }
        finally
        {
          host.Clean(instanceId);
        }
      }
    }

    [Fact]
    public void ExpiredTimerTakesTheTimeoutActionAndUnregistersTheTimer() => IsolatedDomain.Run(ExpiredTimerTakesTheTimeoutActionAndUnregistersTheTimerIn);

    private static void ExpiredTimerTakesTheTimeoutActionAndUnregistersTheTimerIn()
    {
      using (var host = new WorkflowTestHost())
      {
        TaskRecorder.Register();
        PrepareActivityServices();
        var handlers = CreateHandlerService(host);
        var instanceId = Guid.NewGuid();
        try
        {
          // The instance is activated in-process, and the timer expiry is the only task the
          // dispatcher sees.
          using (SimpleDataContextManager.CreateScoped())
            ObjectBuilder.GetInstance<IWorkflowActivator>().Activate(new WorkflowActivationParameters(instanceId, host.VersionId, "u1",
              WorkflowInvokeType.InProc, Priority.Normal, null));
          WaitForState(instanceId, "Waiting");
          // The ticket is read and the timer task handled within one data scope.
          using (SimpleDataContextManager.CreateScoped())
          {
            var ticket = ObjectBuilder.GetInstance<IWorkflowUserAction>().GetActionTicket(instanceId);
            // A timer expiry for a persisted timeout, expired now, carries the instance's current
            // action ticket.
            handlers.HandleMessage(new TaskMessage
            {
              Object = new TimerExpiredMessage { Ticket = ticket, Source = TimeoutSource.Persisted, Expired = DateTime.UtcNow },
              UserId = "u1",
              WorkflowInstanceId = instanceId
            });
          }

          // The timeout action moves the instance from Waiting to Review.
          WaitForState(instanceId, "Review");
          // Exactly one unregistration of the timer is reported for the instance.
          Assert.Single(host.ReportsOf<ActivityTimeoutUnregisteredMessage>(m => m.InstanceId == instanceId));
        }
        finally
        {
          host.Clean(instanceId);
        }
      }
    }

    [Fact]
    public void StopEndsAWaitingInstance() => IsolatedDomain.Run(StopEndsAWaitingInstanceIn);

    /// <summary>
    /// Operate has already checked that the stop task closed as completed; the waiting instance is
    /// then expected at monitor status 128.
    /// </summary>
    private static void StopEndsAWaitingInstanceIn() => Operate(new StopWorkflowInstanceMessage(), false, (a_instanceId, a_host) =>
      Assert.Equal(128, WorkflowDatabase.Scalar("SELECT WM_STATUS FROM WORKFLOW_MONITOR WHERE WM_INSTANCE_ID=@p0", a_instanceId)));

    [Fact]
    public void AbortEndsAWaitingInstance() => IsolatedDomain.Run(AbortEndsAWaitingInstanceIn);

    /// <summary>
    /// The abort is expected to leave the same monitor status 128 as a stop.
    /// </summary>
    private static void AbortEndsAWaitingInstanceIn() => Operate(new AbortWorkflowInstanceMessage(), false, (a_instanceId, a_host) =>
      Assert.Equal(128, WorkflowDatabase.Scalar("SELECT WM_STATUS FROM WORKFLOW_MONITOR WHERE WM_INSTANCE_ID=@p0", a_instanceId)));

    [Fact]
    public void DestroyRemovesTheInstanceAndItsSteps() => IsolatedDomain.Run(DestroyRemovesTheInstanceAndItsStepsIn);

    private static void DestroyRemovesTheInstanceAndItsStepsIn() => Operate(new DestroyWorkflowInstanceMessage(), false, (a_instanceId, a_host) =>
    {
      // Both counts come back boxed as long, hence 0L: comparing them with an int 0 would fail,
      // because boxed Int64 and Int32 values are never equal.
      Assert.Equal(0L, WorkflowDatabase.Scalar("SELECT COUNT(*) FROM WORKFLOW_INSTANCE WHERE WI_INSTANCE_ID=@p0", a_instanceId));
      Assert.Equal(0L, WorkflowDatabase.Scalar("SELECT COUNT(*) FROM WORKFLOW_TRACKING WHERE WT_INSTANCE_ID=@p0", a_instanceId));
    });

    [Fact]
    public void RestartRunsACompletedInstanceFromItsStart() => IsolatedDomain.Run(RestartRunsACompletedInstanceFromItsStartIn);

    /// <summary>
    /// The instance is approved, and so completed, first; the restart brings it back to its first
    /// waiting state with monitor status 1.
    /// </summary>
    private static void RestartRunsACompletedInstanceFromItsStartIn() => Operate(new RestartWorkflowInstanceMessage(), true, (a_instanceId, a_host) =>
    {
      WaitForState(a_instanceId, "Waiting");
      Assert.Equal(1, WorkflowDatabase.Scalar("SELECT WM_STATUS FROM WORKFLOW_MONITOR WHERE WM_INSTANCE_ID=@p0", a_instanceId));
    });

    [Fact]
    public void StopLeavesACompletedInstanceAsItIs() => IsolatedDomain.Run(StopLeavesACompletedInstanceAsItIsIn);

    /// <summary>
    /// The approved instance is completed, and its monitor status 16 must stay the same after the
    /// stop.
    /// </summary>
    private static void StopLeavesACompletedInstanceAsItIsIn() => Operate(new StopWorkflowInstanceMessage(), true, (a_instanceId, a_host) =>
      Assert.Equal(16, WorkflowDatabase.Scalar("SELECT WM_STATUS FROM WORKFLOW_MONITOR WHERE WM_INSTANCE_ID=@p0", a_instanceId)));

    [Fact]
    public void ResumeLetsAStoppedInstanceWaitAtItsStateAgain() => IsolatedDomain.Run(ResumeLetsAStoppedInstanceWaitAtItsStateAgainIn);

    /// <summary>
    /// The prepare step sets the waiting instance's monitor status to 128, the value a stop leaves,
    /// before the resume task is sent.
    /// </summary>
    private static void ResumeLetsAStoppedInstanceWaitAtItsStateAgainIn() => Operate(new ResumeWorkflowInstanceMessage(), false, (a_instanceId, a_host) =>
    {
      // The instance stepped into its state again: a second step is tracked.
      for (var i = 0; i < 50 && !Equals(2L, WorkflowDatabase.Scalar("SELECT COUNT(*) FROM WORKFLOW_TRACKING WHERE WT_INSTANCE_ID=@p0", a_instanceId)); i++)
        System.Threading.Thread.Sleep(100);
      // The loop above waits up to 50 times 100 ms for the second tracking row, which may appear
      // only after the task has closed.
      Assert.Equal(2L, WorkflowDatabase.Scalar("SELECT COUNT(*) FROM WORKFLOW_TRACKING WHERE WT_INSTANCE_ID=@p0", a_instanceId));
      Assert.Equal(1, WorkflowDatabase.Scalar("SELECT WM_STATUS FROM WORKFLOW_MONITOR WHERE WM_INSTANCE_ID=@p0", a_instanceId));
      Assert.Equal("Waiting", WorkflowDatabase.Scalar("SELECT WI_CURRENT_STATE FROM WORKFLOW_INSTANCE WHERE WI_INSTANCE_ID=@p0", a_instanceId));
    }, a_instanceId => WorkflowDatabase.Execute("UPDATE WORKFLOW_MONITOR SET WM_STATUS=128 WHERE WM_INSTANCE_ID=@p0", a_instanceId));

    [Fact]
    public void UpdateRestartMovesACompletedInstanceToItsVersionsSnapshotAndRunsItAgain() => IsolatedDomain.Run(UpdateRestartIn);

    /// <summary>
    /// After the update-restart the instance runs the snapshot found for its version by
    /// WDS_VERSION_ID again and waits at Waiting.
    /// </summary>
    private static void UpdateRestartIn() => Operate(new UpdateRestartWorkflowInstanceMessage(), true, (a_instanceId, a_host) =>
    {
      WaitForState(a_instanceId, "Waiting");
      Assert.Equal(WorkflowDatabase.Scalar("SELECT WDS_ID FROM WORKFLOW_DEFINITION_SNAPSHOT WHERE WDS_VERSION_ID=@p0", a_host.VersionId),
        WorkflowDatabase.Scalar("SELECT WI_TYPE_ID FROM WORKFLOW_INSTANCE WHERE WI_INSTANCE_ID=@p0", a_instanceId));
    }, a_instanceId =>
    {
      // The instance runs a snapshot other than its version's own; its version comes from its activation request (the
      // request table's reads are plain SQL, its writes SQL Server's: the row is made here).
      var versionId = (Guid)WorkflowDatabase.Scalar("SELECT WDS_VERSION_ID FROM WORKFLOW_DEFINITION_SNAPSHOT s JOIN WORKFLOW_INSTANCE i ON i.WI_TYPE_ID=s.WDS_ID WHERE i.WI_INSTANCE_ID=@p0", a_instanceId);
      WorkflowDatabase.Execute("INSERT INTO WORKFLOW_ACTIVATION_REQUEST (WAR_INSTANCE_ID, WAR_VERSION_ID, WAR_VERSION_NAME, WAR_INVOKE_TYPE) VALUES (@p0, @p1, 'Approval', 1)", a_instanceId, versionId);
      // A random type id makes the instance's snapshot differ from its version's, so the later
      // equality shows that the instance was moved.
      WorkflowDatabase.Execute("UPDATE WORKFLOW_INSTANCE SET WI_TYPE_ID=@p1 WHERE WI_INSTANCE_ID=@p0", a_instanceId, Guid.NewGuid());
      // The persister is built with only the registry's state serializer; all its other arguments
      // are null.
      ObjectBuilder.RegisterInstance<IWorkflowActivationRequestPersister>(new ExtendedWorkflowActivationRequestPersister(null, null, null,
        ObjectBuilder.GetInstance<RentaRel.WorkflowStateMachine.Impl.Persistence.IStateDataSerializer>(), null));
    });

    /// <summary>
    /// Starts an instance waiting for its decision (approved first, and so completed, when asked), hands the worker an
    /// operator's task for it and checks what the task did; the task is closed as done.
    /// </summary>
    private static void Operate(object a_operation, bool a_approveFirst, Action<Guid, WorkflowTestHost> a_check, Action<Guid> a_prepare = null)
    {
      using (var host = new WorkflowTestHost())
      {
        var tasks = TaskRecorder.Register();
        PrepareActivityServices();
        var handlers = CreateHandlerService(host);
        var instanceId = Guid.NewGuid();
        try
        {
          using (SimpleDataContextManager.CreateScoped())
            ObjectBuilder.GetInstance<IWorkflowActivator>().Activate(new WorkflowActivationParameters(instanceId, host.VersionId, "u1",
              WorkflowInvokeType.InProc, Priority.Normal, null));
          // The operation is sent only once the instance waits at its first state.
          WaitForState(instanceId, "Waiting");
          // When asked, the instance is approved and so completed before the operation is sent.
          if (a_approveFirst)
            using (SimpleDataContextManager.CreateScoped())
            {
              var userAction = ObjectBuilder.GetInstance<IWorkflowUserAction>();
              // The approval goes in-process with the instance's current ticket; its Value is read
              // and discarded.
              _ = userAction.SendUserAction(instanceId, WorkflowInvokeType.InProc, userAction.GetActionTicket(instanceId), "approve", "u1").Value;
            }

          // The prepare step runs after the instance is in place and before the task is built, so
          // it can change the instance's rows first.
          a_prepare?.Invoke(instanceId);
          // The task comes from user "operator" and carries the operation message as its object.
          var task = new TaskMessage { Object = a_operation, UserId = "operator", WorkflowInstanceId = instanceId };
          using (SimpleDataContextManager.CreateScoped())
            handlers.HandleMessage(task);

          // Every operation task must close as completed before the test's own check runs.
          Assert.Equal(TaskStatus.Completed, tasks.StatusOf(task));
          a_check(instanceId, host);
        }
        finally
        {
          host.Clean(instanceId);
        }
      }
    }

    [Fact]
    public void AFailingInstanceStartsItsExceptionHandlingWorkflowWithTheException() => IsolatedDomain.Run(ExceptionHandlingIn);

    private static void ExceptionHandlingIn()
    {
      using (var host = new WorkflowTestHost())
      {
        // The host's services and components stages over the data module and Guts: its data access factory, and the
        // user the handler is started for.
        ApplicationConfigurator.Initialize(new AggregateCatalog(new AssemblyCatalog(typeof(TableDataAccessFactory).Assembly),
          new AssemblyCatalog(typeof(GutsServicesComponent).Assembly)));
        // Services are configured before components are started, both under the Service element's
        // name.
        ApplicationServicesManager.Configure(PlatformElementType.Service.ToString());
        ApplicationComponentManager.InitializeComponents(PlatformElementType.Service.ToString());
        // The caller's user, as a signed-in request has it.
        ObjectBuilder.GetInstance<IUserManager>().EstablishUserInfo(new UserInfo { ID = "u1" });

        // The approval definition names a handler, whose inputs are mapped from the exception.
        var handlerVersion = Guid.NewGuid();
        // The cast requires the registered version server to be the in-memory one, which lets
        // definitions be saved straight into it.
        var versionServer = (InMemoryVersionServer)ObjectBuilder.GetInstance<IVersionServerService>();
        // The handler definition takes ExceptionMessage and ExceptionType as inputs and starts at
        // Handling, whose "done" action leads to Done.
        versionServer.Save(new VersionInfo { Id = new VersionId(handlerVersion), Name = "Handler", Type = "wsm", Path = "/Tests" },
          "<WorkflowDefinition Name='Handler' StartState='Handling'><Variables><Variable Access='In' Name='ExceptionMessage' /><Variable Access='In' Name='ExceptionType' /></Variables>" +
          "<States><State Name='Handling'><Action Code='done' Target='Done' /></State><State Name='Done' /></States></WorkflowDefinition>");
        // The approval definition is rewritten by string replacement: its root element gains the
        // extended definition type and the handler's version, and the input mappings are placed
        // before its closing tag. Both replacements need the literal texts "<WorkflowDefinition "
        // and "</WorkflowDefinition>" in WorkflowTestHost.Definition; without them the definition
        // is saved unchanged.
        versionServer.Save(new VersionInfo { Id = new VersionId(host.VersionId), Name = "Approval", Type = "wsm", Path = "/Tests" }, WorkflowTestHost.Definition
          .Replace("<WorkflowDefinition ", "<WorkflowDefinition Type='" + typeof(ExtendedWorkflowDefinition).AssemblyQualifiedName + "' HandleExceptionWorkflow='" + handlerVersion + "' ")
          .Replace("</WorkflowDefinition>", "<HandleExceptionWorkflowInputMappings><Mapping SourceDataSource='Handler' Source='ExceptionMessage' Target='ExceptionMessage' />" +
            "<Mapping SourceDataSource='Handler' Source='ExceptionType' Target='ExceptionType' /></HandleExceptionWorkflowInputMappings></WorkflowDefinition>"));
        var instanceId = Guid.NewGuid();
        // Starts as Guid.Empty, so the clean-up in finally has a value even when no handler is
        // ever named.
        var handlerId = Guid.Empty;
        try
        {
          using (SimpleDataContextManager.CreateScoped())
            ObjectBuilder.GetInstance<IWorkflowActivator>().Activate(new WorkflowActivationParameters(instanceId, host.VersionId, "u1",
              WorkflowInvokeType.InProc, Priority.Normal, null));
          WaitForState(instanceId, "Waiting");

          // An action the state does not have fails the instance's step.
          Exception failure;
          using (SimpleDataContextManager.CreateScoped())
          {
            var userAction = ObjectBuilder.GetInstance<IWorkflowUserAction>();
            // Record.Exception captures what the call throws, or gives null if nothing is thrown.
            failure = Record.Exception(() => userAction.SendUserAction(instanceId, WorkflowInvokeType.InProc, userAction.GetActionTicket(instanceId), "archive", "u1").Value);
          }

          // The handled-exception marker can sit inside wrapping exceptions. The loop walks inner
          // exceptions until it finds the marker or reaches null, and null makes the IsType check
          // fail.
          while (failure != null && !(failure is WorkflowExceptionHandledException))
            failure = failure.InnerException;
          // HandlerInstanceId identifies the exception-handling instance started for the failure.
          handlerId = Assert.IsType<WorkflowExceptionHandledException>(failure).HandlerInstanceId;
          // The handler instance starts at its Handling state.
          WaitForState(handlerId, "Handling");
          IStateRepresentation handler;
          using (SimpleDataContextManager.CreateScoped())
            handler = ObjectBuilder.GetInstance<IWorkflowInstanceInformation>().GetWorkflowState(handlerId);
          // The handler's current-scope variables, keyed by name.
          var variables = handler.GetVariables().CurrentScopeVariables.ToDictionary(v => v.Key.Name, v => v.Value);
          Assert.Contains("archive", (string)variables["ExceptionMessage"]);
          // The exception type is passed as the assembly-qualified name of
          // InvalidTriggerException.
          Assert.Equal(typeof(InvalidTriggerException).AssemblyQualifiedName, variables["ExceptionType"]);
        }
        finally
        {
          host.Clean(instanceId);
          // The handler instance is cleaned as well; if no handler was found, its id is still
          // Guid.Empty.
          host.Clean(handlerId);
          // The handler's definition snapshot is removed by its version id as well.
          WorkflowDatabase.Execute("DELETE FROM WORKFLOW_DEFINITION_SNAPSHOT WHERE WDS_VERSION_ID=@p0", handlerVersion);
        }
      }
    }

    [Fact]
    public void RuntimeLimitsNeedTheirSection()
    {
      var provider = Type.GetType("RentaRel.BusinessPlatform.Workflow.Host.Configuration.WorkflowRuntimeConfigurationProvider, " + HostAssembly, true);

      // The non-public constructor is allowed here. Without a runtime section in the test's
      // configuration it throws ConfigurationErrorsException, which reflection wraps.
      var e = Assert.Throws<TargetInvocationException>(() => Activator.CreateInstance(provider, true));
      Assert.IsType<ConfigurationErrorsException>(e.InnerException);
    }

    /// <summary>
    /// Valid numbers are used as given. A non-number, a missing key, a value beyond int and an
    /// empty value all fall back to 5 per core. With 8 cores the first row expects 24 and 32.
    /// </summary>
    [Theory]
    [InlineData("3", "4", 3, 4)]
    [InlineData("many", null, 5, 5)]
    [InlineData("99999999999", "", 5, 5)]
    public void RuntimeLimitsArePerCore(string a_maxWorkflows, string a_maxLoaded, int a_workflowsPerCore, int a_loadedPerCore)
    {
      var providerType = Type.GetType("RentaRel.BusinessPlatform.Workflow.Host.Configuration.WorkflowRuntimeConfigurationProvider, " + HostAssembly, true);
      var sectionType = Type.GetType("RentaRel.BusinessPlatform.Workflow.Host.Configuration.WorkflowRuntimeConfigurationSection, " + HostAssembly, true);
      // The section's constructor and its CommonParameters property are non-public, so both are
      // reached by reflection.
      var section = Activator.CreateInstance(sectionType, true);
      var parameters = (NameValueConfigurationCollection)sectionType.GetProperty("CommonParameters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(section);
      parameters.Add(new NameValueConfigurationElement("maxWorkflowsPerCore", a_maxWorkflows));
      // A null maximum leaves the key out entirely rather than giving it an empty value.
      if (a_maxLoaded != null)
        parameters.Add(new NameValueConfigurationElement("maxLoadedWorkflowsPerCore", a_maxLoaded));

      // The provider as the host builds it, over a section given here instead of the host's configuration file.
      var provider = (IWorkflowRuntimeConfiguration)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(providerType);
      // The uninitialised provider skips the constructor that reads the configuration file;
      // setting this private field gives it the section to answer from.
      providerType.GetField("m_workflowRuntimeSection", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(provider, section);

      // Both limits are the per-core value multiplied by Environment.ProcessorCount.
      Assert.Equal(Environment.ProcessorCount * a_workflowsPerCore, provider.MaxWorkflows);
      Assert.Equal(Environment.ProcessorCount * a_loadedPerCore, provider.MaxLoadedWorkflows);
    }

    /// <summary>
    /// Registers the task message handlers as the host's runtime environment does when it starts.
    /// </summary>
    private static void PrepareActivityServices()
    {
      // A fresh environment serves only as the target of its non-public method.
      typeof(WorkflowRuntimeEnvironment).GetMethod("PrepareActivityServices", BindingFlags.NonPublic | BindingFlags.Instance)
        .Invoke(new WorkflowRuntimeEnvironment(), null);
    }

    /// <summary>
    /// The worker's dispatcher of the tasks it takes from the queue.
    /// </summary>
    private static TaskMessageHandlerService CreateHandlerService(WorkflowTestHost a_host)
    {
      // The worker info wraps the test host's runtime with the test worker configuration; the
      // lock, close and collection services are resolved from the registry at this point.
      return new TaskMessageHandlerService(new WorkerInfoService(a_host.Runtime, new TestWorkerConfiguration()),
        ObjectBuilder.GetInstance<ITaskLockService>(), ObjectBuilder.GetInstance<ITaskCloseService>(), ObjectBuilder.GetInstance<ITaskCollectionService>());
    }

    private static void WaitForState(Guid a_instanceId, string a_state)
    {
      // Polls the instance's current state up to 100 times, 100 ms apart, about ten seconds in
      // all.
      for (var i = 0; i < 100; i++)
      {
        // When there is no row yet, the scalar never equals the state name, so polling goes on.
        if (Equals(a_state, WorkflowDatabase.Scalar("SELECT WI_CURRENT_STATE FROM WORKFLOW_INSTANCE WHERE WI_INSTANCE_ID=@p0", a_instanceId)))
          return;
        System.Threading.Thread.Sleep(100);
      }

      // Reaching this point means the state was never seen.
      throw new TimeoutException("The instance did not reach " + a_state + ".");
    }

    /// <summary>
    /// Keeps the status each task was closed with (the task table's own statements are SQL Server's).
    /// </summary>
    private sealed class TaskRecorder : ITaskManager
    {
      /// <summary>
      /// Every task passed to CloseTask, in order; a task closed twice appears twice, and every
      /// access locks the list.
      /// </summary>
      private readonly List<TaskMessage> m_closed = new List<TaskMessage>();

      public static TaskRecorder Register()
      {
        var recorder = new TaskRecorder();
        ObjectBuilder.RegisterInstance<ITaskManager>(recorder);
        return recorder;
      }

      public TaskStatus? StatusOf(TaskMessage a_task)
      {
        // Matches by reference rather than by content and takes the last close; a task that was
        // never closed gives null. The status is read from the message when asked, not when it was
        // closed.
        lock (m_closed)
          return m_closed.Where(t => ReferenceEquals(t, a_task)).Select(t => (TaskStatus?)t.TaskStatus).LastOrDefault();
      }

      /// <summary>
      /// Saving and cancelling do nothing here.
      /// </summary>
      public void SaveTask(TaskMessage a_task)
      {
      }

      public void CancelTask(TaskMessage a_task)
      {
      }

      public void CloseTask(TaskMessage a_task)
      {
        lock (m_closed)
          m_closed.Add(a_task);
      }
    }

    /// <summary>
    /// Records the extra start time requested and whether the start was cancelled.
    /// </summary>
    private sealed class StartContext : HostStartContext
    {
      public TimeSpan AdditionalTime { get; private set; }

      public bool Cancelled { get; private set; }

      public void RequestAdditionalTime(TimeSpan a_timeRemaining)
      {
        // Requests add up, so two requests of 30 s read as 60 s.
        AdditionalTime += a_timeRemaining;
      }

      public void Stop()
      {
      }

      public void CancelStart()
      {
        Cancelled = true;
      }
    }
  }
}
