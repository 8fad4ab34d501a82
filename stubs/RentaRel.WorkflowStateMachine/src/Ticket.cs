// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;

namespace RentaRel.WorkflowStateMachine
{
  /// <summary>
  /// What an action on a waiting instance must carry: the operation the instance waits at and the stamp of its last
  /// step. A stale ticket (the instance moved on since) is refused.
  /// </summary>
  [Serializable]
  public sealed class Ticket : IEquatable<Ticket>
  {
    public static readonly Ticket Empty = new Ticket(null, null);

    public Ticket(string a_operation, string a_workerStamp)
    {
      Operation = a_operation;
      WorkerStamp = a_workerStamp;
    }

    public string Operation { get; }

    public string WorkerStamp { get; }

    public bool Equals(Ticket a_other)
    {
      return a_other != null && a_other.Operation == Operation && a_other.WorkerStamp == WorkerStamp;
    }

    public override bool Equals(object a_other) => Equals(a_other as Ticket);

    public override int GetHashCode() => (Operation ?? string.Empty).GetHashCode() ^ (WorkerStamp ?? string.Empty).GetHashCode();

    public override string ToString() => Operation + "@" + WorkerStamp;
  }
}
