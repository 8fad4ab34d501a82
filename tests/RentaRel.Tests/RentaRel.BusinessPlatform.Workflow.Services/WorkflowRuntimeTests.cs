/*
 * Runs workflow instances end to end. Each test body runs through IsolatedDomain.Run inside a
 * WorkflowTestHost, starts an instance through the IWorkflowActivator from ObjectBuilder, and
 * polls the instance table until the expected state. It then drives the instance through
 * IWorkflowUserAction within a scoped data context and checks rows in the workflow tables. Each
 * test removes what it created in a finally block: instances through host.Clean, activation
 * requests and components by direct deletes. The xUnit collection keeps these tests from running
 * in parallel with others sharing ObjectBuilder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Exceptions;
using RentaRel.WorkflowStateMachine.Impl.Persistence;
using Xunit;

namespace RentaRel.Tests.RentaRelBusinessPlatformWorkflow
{
  /// <summary>
  /// Instances started and continued through the workflow services (activator and user action), their state kept
  /// in the workflow tables on PostgreSQL.
  /// </summary>
  [Collection("ObjectBuilder")]
  public class WorkflowRuntimeTests
  {
    [Fact]
    public void InstanceStartsWaitsAndEndsOnUserAction() => IsolatedDomain.Run(InstanceStartsWaitsAndEndsOnUserActionIn);

    private static void InstanceStartsWaitsAndEndsOnUserActionIn()
    {
      using (var host = new WorkflowTestHost())
      {
        var instanceId = Guid.NewGuid();
        try
        {
          var activator = ObjectBuilder.GetInstance<IWorkflowActivator>();
          // Activation does not wait for the instance, so the test polls until the instance
          // reaches Waiting.
          activator.Activate(new WorkflowActivationParameters(instanceId, host.VersionId, "u1", WorkflowInvokeType.InProc, Priority.Normal,
            new Dictionary<string, object> { ["Amount"] = 120 }));
          WaitForState(instanceId, "Waiting", host);
          // Idle in the monitor table means the instance is waiting for a user action, not
          // running.
          Assert.Equal((int)ExecutionStatus.Idle, WorkflowDatabase.Scalar("SELECT WM_STATUS FROM WORKFLOW_MONITOR WHERE WM_INSTANCE_ID=@p0", instanceId));

          var userAction = ObjectBuilder.GetInstance<IWorkflowUserAction>();
          IStateRepresentation state;
          // Getting the ticket and sending the action share one scoped data context.
          using (SimpleDataContextManager.CreateScoped())
          {
            var ticket = userAction.GetActionTicket(instanceId);
            state = userAction.SendUserAction(instanceId, WorkflowInvokeType.InProc, ticket, "approve", "u1").Value;
          }

          Assert.Equal("Approved", state.CurrentOperation);
          Assert.Equal("Approved", WorkflowDatabase.Scalar("SELECT WI_CURRENT_STATE FROM WORKFLOW_INSTANCE WHERE WI_INSTANCE_ID=@p0", instanceId));
          Assert.Equal((int)ExecutionStatus.Completed, WorkflowDatabase.Scalar("SELECT WM_STATUS FROM WORKFLOW_MONITOR WHERE WM_INSTANCE_ID=@p0", instanceId));
          // Two tracking rows are expected for this instance after the start and the approve
          // action.
          Assert.Equal(2L, WorkflowDatabase.Scalar("SELECT COUNT(*) FROM WORKFLOW_TRACKING WHERE WT_INSTANCE_ID=@p0", instanceId));
          // Exactly one definition snapshot row is expected for the version.
          Assert.Equal(1L, WorkflowDatabase.Scalar("SELECT COUNT(*) FROM WORKFLOW_DEFINITION_SNAPSHOT WHERE WDS_VERSION_ID=@p0", host.VersionId));
        }
        finally
        {
          // Runs even when an assert fails, so this instance's rows do not reach later tests.
          host.Clean(instanceId);
        }
      }
    }

    [Fact]
    public void StaleTicketAndUnknownActionAreRefused() => IsolatedDomain.Run(StaleTicketAndUnknownActionAreRefusedIn);

    private static void StaleTicketAndUnknownActionAreRefusedIn()
    {
      using (var host = new WorkflowTestHost())
      {
        var instanceId = Guid.NewGuid();
        try
        {
          ObjectBuilder.GetInstance<IWorkflowActivator>().Activate(new WorkflowActivationParameters(instanceId, host.VersionId, "u1",
            WorkflowInvokeType.InProc, Priority.Normal, null));
          WaitForState(instanceId, "Waiting", host);

          var userAction = ObjectBuilder.GetInstance<IWorkflowUserAction>();
          using (SimpleDataContextManager.CreateScoped())
          {
            var ticket = userAction.GetActionTicket(instanceId);
            // archive is refused with InvalidTriggerException, and the instance stays in Waiting,
            // since the later reject still succeeds with the same ticket.
            Assert.Throws<InvalidTriggerException>(() => userAction.SendUserAction(instanceId, WorkflowInvokeType.InProc, ticket, "archive", "u1").Value);
            // reject moves the instance to Review, which leaves the ticket behind.
            userAction.SendUserAction(instanceId, WorkflowInvokeType.InProc, ticket, "reject", "u1");

            // The ticket of the state left behind no longer moves the instance.
            Assert.Throws<WorkflowOperationException>(() => userAction.SendUserAction(instanceId, WorkflowInvokeType.InProc, ticket, "approve", "u1").Value);
          }

          Assert.Equal("Review", WorkflowDatabase.Scalar("SELECT WI_CURRENT_STATE FROM WORKFLOW_INSTANCE WHERE WI_INSTANCE_ID=@p0", instanceId));
        }
        finally
        {
          host.Clean(instanceId);
        }
      }
    }

    [Fact]
    public void UserActionOnAnUnknownInstanceIsRefusedWithItsId() => IsolatedDomain.Run(UserActionOnAnUnknownInstanceIsRefusedWithItsIdIn);

    private static void UserActionOnAnUnknownInstanceIsRefusedWithItsIdIn()
    {
      using (new WorkflowTestHost())
      {
        var unknown = Guid.NewGuid();
        using (SimpleDataContextManager.CreateScoped())
        {
          // An id with no instance raises ArgumentException whose message contains that id.
          var e = Assert.Throws<ArgumentException>(() =>
            ObjectBuilder.GetInstance<IWorkflowUserAction>().SendUserAction(unknown, WorkflowInvokeType.InProc, null, "approve", "u1").Value);
          Assert.Contains(unknown.ToString(), e.Message);
        }
      }
    }

    [Fact]
    public void ExpiredActivationsOfAnOwnerAreOnlyThatOwnersOwn() => IsolatedDomain.Run(ExpiredActivationsOfAnOwnerAreOnlyThatOwnersOwnIn);

    private static void ExpiredActivationsOfAnOwnerAreOnlyThatOwnersOwnIn()
    {
      using (var host = new WorkflowTestHost())
      {
        // Two pending requests: one of a worker that has left, one of a worker still in the network.
        Guid gone = Guid.NewGuid(), live = Guid.NewGuid(), goneRequest = Guid.NewGuid(), liveRequest = Guid.NewGuid();
        try
        {
          // Only the live owner gets a WORKFLOW_COMPONENT row, which marks its worker as present;
          // the gone owner has none.
          WorkflowDatabase.Execute("INSERT INTO WORKFLOW_COMPONENT (WC_NAME,WC_OWNER_ID,WC_TIMESTAMP,WC_COMPONENT_TYPE) VALUES (@p0,@p1,now(),1)", live.ToString(), live);
          // Positional values: @p0 is goneRequest, @p1 gone, @p2 the version, @p3 liveRequest and
          // @p4 live. Both rows use invoke type 0.
          WorkflowDatabase.Execute("INSERT INTO WORKFLOW_ACTIVATION_REQUEST (WAR_INSTANCE_ID,WAR_VERSION_ID,WAR_OWNER_ID,WAR_INVOKE_TYPE) VALUES (@p0,@p2,@p1,0),(@p3,@p2,@p4,0)",
            goneRequest, gone, host.VersionId, liveRequest, live);

          var persister = new ExtendedWorkflowActivationRequestPersister(new TestWorkerConfiguration(), null, null, new DefaultStateDataSerializer(),
            ObjectBuilder.GetInstance<IUserManager>());
          using (SimpleDataContextManager.CreateScoped())
            Assert.Equal(new[] { goneRequest }, persister.GetExpired(gone).Select(p => p.InstanceId).Where(id => id == goneRequest || id == liveRequest).ToArray());
        }
        finally
        {
          // Deletes only what this test inserted: the two requests by instance id and the live
          // owner's component row.
          WorkflowDatabase.Execute("DELETE FROM WORKFLOW_ACTIVATION_REQUEST WHERE WAR_INSTANCE_ID IN (@p0,@p1)", goneRequest, liveRequest);
          WorkflowDatabase.Execute("DELETE FROM WORKFLOW_COMPONENT WHERE WC_OWNER_ID=@p0", live);
        }
      }
    }

    /// <summary>
    /// Polls up to 100 times with 100 ms sleeps, about ten seconds, and stops early when the state
    /// is reached or the host reports an error.
    /// </summary>
    internal static void WaitForState(Guid a_instanceId, string a_state, WorkflowTestHost a_host)
    {
      for (var i = 0; i < 100; i++)
      {
        // A failure recorded by the host is thrown right away as the inner exception, instead of
        // waiting out the timeout.
        if (a_host.Errors.Count > 0)
          throw new Exception("The instance failed.", a_host.Errors[0]);
        // Equals(object, object) compares the database string with the expected state. A missing
        // row gives null, which never matches.
        if (Equals(a_state, WorkflowDatabase.Scalar("SELECT WI_CURRENT_STATE FROM WORKFLOW_INSTANCE WHERE WI_INSTANCE_ID=@p0", a_instanceId)))
          return;
        Thread.Sleep(100);
      }

      throw new TimeoutException("The instance did not reach " + a_state + ".");
    }
  }
}
