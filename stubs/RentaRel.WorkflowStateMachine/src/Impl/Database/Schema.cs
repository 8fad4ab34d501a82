// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;

namespace RentaRel.WorkflowStateMachine.Impl.Database.Schema
{
  /// <summary>
  /// A row of WORKFLOW_INSTANCE.
  /// </summary>
  public class WorkflowInstance
  {
    public Guid InstanceId { get; set; }

    public string CurrentState { get; set; }

    public string CurrentData { get; set; }
  }
}
