/*
 * Checks three parts of the running site: the start-up stopping at the licence check, the form
 * refresh answer for workflows in different statuses, and the automatic logout poll. The workflow
 * information service is replaced by a remoting proxy that answers every call from one fixed
 * status. Requests are built through TestWeb.NewRequest.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using RentaRel.BusinessPlatform.Web.Controls.Handlers;
using RentaRel.BusinessPlatform.Web.Services.JSon;
using RentaRel.BusinessPlatform.Web.UserManagement;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.Framework;
using RentaRel.Framework.Mvc.Helpers;
using RentaRel.Tests.RentaRelFrameworkMvc;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Runtime.Variables;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformWeb {
  public class SiteRuntimeTests {
    [Fact]
    public void TheSiteStartWaitsForTheStartUpWorkAndStopsAtTheLicenceCheck() {
      // FinishLoading waits for the start-up work, and the refusal comes back inside an
      // AggregateException that Flatten unwraps.
      var error = Assert.Throws<AggregateException>(() => RentaRel.BusinessPlatform.Web.Initializer.FinishLoading());
      Assert.Contains(error.Flatten().InnerExceptions, a_error => a_error is System.ComponentModel.LicenseException);
    }

    /// <summary>The workflow services, knowing one instance in the status given, at operation "Accept" by worker "w1".</summary>
    private class Workflow : RealProxy {
      /// <summary>
      /// The execution status that every answer reports.
      /// </summary>
      private readonly ExecutionStatus m_status;

      public Workflow(ExecutionStatus a_status) : base(typeof(IWorkflowInstanceInformation)) { m_status = a_status; }

      /// <summary>
      /// Every call on the interface lands here, and the method name picks the answer.
      /// </summary>
      public override IMessage Invoke(IMessage a_message) {
        var call = (IMethodCallMessage)a_message;
        // GetWorkflowTicket returns the ticket and fills four out arguments: the instance id
        // passed in, user "u", the status and null.
        if (call.MethodName == "GetWorkflowTicket")
          return new ReturnMessage(new Ticket("Accept", "w1"), new object[] { call.Args[0], "u", m_status, null }, 4, null, call);
        // Any other call is answered with the state of the instance id it was given, at operation
        // "Accept" with worker "w1" and no variables.
        return new ReturnMessage(new StateRepresentation((Guid)call.Args[0], "Accept", m_status, "w1", new VariablesCollection()), null, 0, null, call);
      }
    }

    private static int Refresh(ExecutionStatus a_status) {
      ObjectBuilder.RegisterInstance((IWorkflowInstanceInformation)new Workflow(a_status).GetTransparentProxy());
      // The operation and worker passed match the ones the proxy reports.
      return RefreshFormService.RefreshForm(Guid.NewGuid().ToString(), "u", Guid.NewGuid().ToString(), "Accept", "w1");
    }

    /// <summary>What the automatic logout handler answers in a new session, after the session is signed on when asked.</summary>
    private static string Poll(bool a_signedOn) {
      // The request targets the logout handler itself, in a new session.
      var context = TestWeb.NewRequest("http://localhost/AutomaticLogoutHandler.ashx");
      if (a_signedOn)
        SessionHelper.RegisterSession(context.Session.SessionID, "u");
      new AutomaticLogoutHandler().ProcessRequest(context);
      // The handler's answer is read back from the response writer.
      return context.Response.Output.ToString();
    }

    [Fact]
    public void RefreshFormReloadsAnEndedWorkflowAndLeavesAnUnchangedOne() {
      // The two ended statuses give 1, and the executing one gives 2.
      Assert.Equal(1, Refresh(ExecutionStatus.Completed));
      Assert.Equal(1, Refresh(ExecutionStatus.ManuallyTerminated));
      Assert.Equal(2, Refresh(ExecutionStatus.Executing));
    }

    [Fact]
    public void AutomaticLogoutAnswersWhetherTheSessionTimedOutAndItsPollIsNoUserRequest() {
      // The handler's own poll does not count as a user request, while a page request does.
      Assert.False(UserAutomaticLogoutManager.IsUserRequest(TestWeb.NewRequest("http://localhost/AutomaticLogoutHandler.ashx").Request));
      Assert.True(UserAutomaticLogoutManager.IsUserRequest(TestWeb.NewRequest("http://localhost/Pages/Documents.aspx").Request));

      // An unregistered session answers "True"; a session registered for user "u" answers "False".
      Assert.Equal("True", Poll(false));
      Assert.Equal("False", Poll(true));
    }
  }
}
