using System;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Activation
{
  /// <summary>
  /// Applies a user's action to a waiting workflow instance.
  /// </summary>
  public interface IWorkflowUserAction
  {
    /// <summary>
    /// Gets the ticket an action on the instance must carry.
    /// </summary>
    Ticket GetActionTicket(Guid a_instanceId);

    /// <summary>
    /// Gets the ticket, the user the instance waits for and its status.
    /// </summary>
    Ticket GetActionTicket(Guid a_instanceId, out string a_userId, out ExecutionStatus a_workflowStatus);

    Lazy<IStateRepresentation> SendUserAction(Guid a_instanceId, WorkflowInvokeType a_invokeType, Ticket a_ticket, string a_actionCode, string a_userId);

    void SendUserActionAsync(Guid a_instanceId, WorkflowInvokeType a_invokeType, Ticket a_ticket, string a_actionCode, string a_userId);
  }
}
