using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Activities.Services
{
  /// <summary>
  /// What the web actions read of an instance's state: its current ticket and a status they can show.
  /// </summary>
  public static class WorkflowStateExtensions
  {
    /// <summary>
    /// Gets the ticket of the step the instance waits at (user changes are bound to it).
    /// </summary>
    public static Ticket GetCurrentTicket(this IStateRepresentation a_state)
    {
      return a_state.Ticket;
    }

    /// <summary>
    /// Gets the status as shown to the user.
    /// </summary>
    public static string GetWorkflowStatusDescription(this ExecutionStatus a_status)
    {
      return a_status.ToString();
    }
  }
}
