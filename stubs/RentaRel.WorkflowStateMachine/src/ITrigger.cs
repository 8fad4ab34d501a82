// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
namespace RentaRel.WorkflowStateMachine
{
  /// <summary>
  /// What wakes a waiting instance: an action named by <see cref="Name"/>, checked against a ticket.
  /// </summary>
  public interface ITrigger
  {
    string Name { get; }

    /// <summary>
    /// Gets the ticket the trigger carries; <see langword="null"/> when it needs none.
    /// </summary>
    Ticket Ticket { get; }

    /// <summary>
    /// Gets the user who fired the trigger.
    /// </summary>
    string UserId { get; }
  }
}
