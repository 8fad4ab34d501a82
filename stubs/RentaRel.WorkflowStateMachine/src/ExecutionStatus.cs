// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;

namespace RentaRel.WorkflowStateMachine
{
  /// <summary>
  /// The status of a workflow instance; stored by number, combinable as flags (an exception that was handled is
  /// <see cref="Exception"/> with <see cref="Completed"/> added).
  /// </summary>
  [Flags]
  public enum ExecutionStatus
  {
    None = 0,
    /// <summary>Waiting for a trigger (a user's action).</summary>
    Idle = 1,
    StepIn = 2,
    Fork = 4,
    /// <summary>The last operation ran.</summary>
    Finished = 8,
    /// <summary>Ended; nothing more runs.</summary>
    Completed = 16,
    Error = 32,
    /// <summary>Stopped by an error not handled.</summary>
    Exception = 64,
    /// <summary>Stopped by an operator.</summary>
    ManuallyTerminated = 128,
    ExceptionHandled = Exception | Completed,
    /// <summary>Alive: waiting for a trigger (the web's name for <see cref="Idle"/>).</summary>
    Executing = Idle,
    /// <summary>The first of the statuses that end the instance (the web's name for <see cref="Completed"/>).</summary>
    Aborted = Completed,
    /// <summary>The web actions' names: waiting for a user's action (<see cref="Idle"/>).</summary>
    Running = Idle,
    WaitForUserCommand = Idle,
    OK = Idle,
    /// <summary>The web viewer's names of <see cref="ManuallyTerminated"/>, <see cref="Exception"/> and <see cref="ExceptionHandled"/>.</summary>
    Stopped = ManuallyTerminated,
    WithException = Exception,
    WithExceptionHandled = ExceptionHandled
  }
}
