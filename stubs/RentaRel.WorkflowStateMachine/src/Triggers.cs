// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;

namespace RentaRel.WorkflowStateMachine
{
  /// <summary>
  /// Runs an instance again from its definition's start state.
  /// </summary>
  [Serializable]
  public class StartTrigger : ITrigger
  {
    public string Name => "Start";

    public Ticket Ticket => null;

    public string UserId => null;

    public override string ToString() => Name;
  }

  /// <summary>
  /// Moves an instance from the state it is at to another state, without an action.
  /// </summary>
  [Serializable]
  public class AutoTrigger : ITrigger
  {
    public AutoTrigger(string a_currentState, string a_targetState)
    {
      CurrentState = a_currentState;
      TargetState = a_targetState;
    }

    public string CurrentState { get; }

    public string TargetState { get; }

    public string Name => "Auto";

    public Ticket Ticket => null;

    public string UserId => null;

    public override string ToString() => string.Format("{0}:{1}->{2}", Name, CurrentState, TargetState);
  }

  /// <summary>
  /// Groups of statuses the operator's operations apply to, and splitting a status into its flags.
  /// </summary>
  public static class ExecutionStatusExtensions
  {
    /// <summary>Statuses of instances that can be run again (ended or stopped by an error).</summary>
    public static readonly ExecutionStatus Restartable = ExecutionStatus.Completed | ExecutionStatus.Exception | ExecutionStatus.Error | ExecutionStatus.ManuallyTerminated;

    /// <summary>Statuses of instances that can be stopped (waiting or running).</summary>
    public static readonly ExecutionStatus Stoppable = ExecutionStatus.Idle | ExecutionStatus.StepIn | ExecutionStatus.Fork;

    /// <summary>Statuses of instances that can be aborted.</summary>
    public static readonly ExecutionStatus Abortable = ExecutionStatus.Idle | ExecutionStatus.StepIn | ExecutionStatus.Fork | ExecutionStatus.Exception | ExecutionStatus.Error;

    /// <summary>Statuses of instances that can be destroyed (all but running ones).</summary>
    public static readonly ExecutionStatus Destroyable = ExecutionStatus.Idle | ExecutionStatus.Completed | ExecutionStatus.Exception | ExecutionStatus.Error | ExecutionStatus.ManuallyTerminated;

    /// <summary>
    /// Gets the single flags a status is made of.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<ExecutionStatus> SplitFlags(this ExecutionStatus a_status)
    {
      foreach (ExecutionStatus flag in Enum.GetValues(typeof(ExecutionStatus)))
      {
        var value = (int)flag;
        if (value != 0 && (value & (value - 1)) == 0 && (a_status & flag) == flag)
          yield return flag;
      }
    }
  }
}
