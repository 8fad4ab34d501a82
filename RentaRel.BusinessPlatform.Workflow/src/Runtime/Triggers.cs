using System;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Runtime
{
  /// <summary>
  /// A user's action on a waiting instance: the action's code, the ticket of the state it was chosen in, and the
  /// user.
  /// </summary>
  [Serializable]
  public class UserActionTrigger : ITrigger
  {
    public UserActionTrigger(Ticket a_ticket, string a_actionCode, string a_userId)
    {
      Ticket = a_ticket;
      Name = a_actionCode;
      UserId = a_userId;
    }

    public string Name { get; }

    public Ticket Ticket { get; }

    public string UserId { get; }
  }

  /// <summary>
  /// The expiry of a timer of a waiting instance: it fires the state's action named "Timeout".
  /// </summary>
  [Serializable]
  public class TimeoutTrigger : ITrigger
  {
    public const string TimeoutActionCode = "Timeout";

    public TimeoutTrigger(Ticket a_ticket, TimeoutSource a_source, DateTime a_expired, string a_userId)
    {
      Ticket = a_ticket;
      Source = a_source;
      Expired = a_expired;
      UserId = a_userId;
    }

    public string Name => TimeoutActionCode;

    public Ticket Ticket { get; }

    public TimeoutSource Source { get; }

    /// <summary>
    /// Gets when the timer expired (UTC).
    /// </summary>
    public DateTime Expired { get; }

    public string UserId { get; }
  }

  /// <summary>
  /// Where the timer of an instance was learned of: set by a running step, or read back from the database.
  /// </summary>
  public enum TimeoutSource
  {
    Created,
    Persisted
  }
}
