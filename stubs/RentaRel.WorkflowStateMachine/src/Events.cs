// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;

namespace RentaRel.WorkflowStateMachine
{
  /// <summary>
  /// The state an event of a state machine is about, the trigger that woke it and the error raised, if any.
  /// </summary>
  public class StateEventArgs : EventArgs
  {
    public StateEventArgs(IStateRepresentation a_currentState, ITrigger a_trigger = null, Exception a_exception = null)
    {
      CurrentState = a_currentState;
      Trigger = a_trigger;
      Exception = a_exception;
    }

    public IStateRepresentation CurrentState { get; }

    public ITrigger Trigger { get; }

    public Exception Exception { get; }
  }

  /// <summary>
  /// Names a state machine just created.
  /// </summary>
  public class StateMachineEventArgs : EventArgs
  {
    public StateMachineEventArgs(IStateMachine a_stateMachine)
    {
      StateMachine = a_stateMachine;
    }

    public IStateMachine StateMachine { get; }
  }
}
