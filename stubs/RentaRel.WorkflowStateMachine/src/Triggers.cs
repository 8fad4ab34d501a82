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
  /// Moves an instance to a state, without an action (the operators' resume): the state to go to, and the stamp of the
  /// worker that ran the instance last.
  /// </summary>
  [Serializable]
  public class AutoTrigger : ITrigger
  {
    public AutoTrigger(string a_targetState, string a_workerStamp)
    {
      TargetState = a_targetState;
      WorkerStamp = a_workerStamp;
    }

    public string TargetState { get; }

    public string WorkerStamp { get; }

    public string Name => "Auto";

    public Ticket Ticket => null;

    public string UserId => null;

    public override string ToString() => string.Format("{0}:{1}", Name, TargetState);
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
