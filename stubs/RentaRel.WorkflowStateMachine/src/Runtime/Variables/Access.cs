// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;

namespace RentaRel.WorkflowStateMachine.Runtime.Variables
{
  /// <summary>
  /// How a variable is reached from outside an instance.
  /// </summary>
  [Flags]
  public enum Access
  {
    /// <summary>Inside the instance only.</summary>
    Variable = 0,
    In = 1,
    Out = 2,
    InOut = In | Out
  }
}
