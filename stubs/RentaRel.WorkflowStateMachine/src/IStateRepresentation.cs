// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;
using RentaRel.WorkflowStateMachine.Runtime.Variables;

namespace RentaRel.WorkflowStateMachine
{
  /// <summary>
  /// Where an instance stands: the operation it is at, its status, variables and ticket.
  /// </summary>
  public interface IStateRepresentation
  {
    Guid InstanceId { get; }

    string CurrentOperation { get; }

    string CurrentPosition { get; }

    ExecutionStatus CurrentStatus { get; }

    /// <summary>The stamp of the worker holding the instance (the ticket's).</summary>
    string CurrentWorkerStamp { get; }

    Ticket Ticket { get; }

    TrackingData TrackingData { get; }

    VariablesCollection GetVariables();

    /// <summary>
    /// Gets the instance's variables by full key.
    /// </summary>
    System.Collections.Generic.IReadOnlyDictionary<Runtime.Variables.Keys.FullKey, object> Data { get; }
  }

  /// <summary>
  /// The state of an instance as the engine keeps it.
  /// </summary>
  [Serializable]
  public sealed class StateRepresentation : IStateRepresentation
  {
    private readonly VariablesCollection m_variables;

    public StateRepresentation(Guid a_instanceId, string a_operation, ExecutionStatus a_status, string a_workerStamp, VariablesCollection a_variables)
    {
      InstanceId = a_instanceId;
      CurrentOperation = a_operation;
      CurrentStatus = a_status;
      Ticket = new Ticket(a_operation, a_workerStamp);
      m_variables = a_variables ?? new VariablesCollection();
    }

    public Guid InstanceId { get; }

    public string CurrentOperation { get; }

    public string CurrentPosition => CurrentOperation;

    public ExecutionStatus CurrentStatus { get; }

    public string CurrentWorkerStamp => Ticket.WorkerStamp;

    public Ticket Ticket { get; }

    public TrackingData TrackingData { get; } = new TrackingData();

    public VariablesCollection GetVariables() => m_variables;

    public System.Collections.Generic.IReadOnlyDictionary<Runtime.Variables.Keys.FullKey, object> Data =>
      System.Linq.Enumerable.ToDictionary(m_variables, a_item => a_item.Key, a_item => a_item.Value);
  }
}
