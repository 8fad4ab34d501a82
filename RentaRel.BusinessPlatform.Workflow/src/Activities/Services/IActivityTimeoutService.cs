using System;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Activities.Services
{
  /// <summary>
  /// Registers the timers of waiting instances with the services host.
  /// </summary>
  public interface IActivityTimeoutService
  {
    void RegisterTimeout(Guid a_workflowInstanceId, Ticket a_ticket, DateTime a_timeout, string a_userId);

    void UnregisterTimeout(Guid a_workflowInstanceId, Ticket a_ticket);
  }
}
