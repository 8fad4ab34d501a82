using System;
using RentaRel.VersionServer;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Navigation
{
  /// <summary>
  /// The reduced state of a workflow instance the web viewer shows.
  /// </summary>
  [Serializable]
  public class SlimStateRepresentation
  {
    public string CurrentOperation { get; set; }

    public string CurrentWorkerStamp { get; set; }

    public ExecutionStatus CurrentStatus { get; set; }

    public string UserId { get; set; }

    public VersionId DefaultPreviewForm { get; set; }

    public VersionId PreviewForm { get; set; }

    public int ElementId { get; set; }

    /// <summary>
    /// The instance runs on without waiting for a user (neither idle nor ended), so its progress is watched.
    /// </summary>
    public virtual bool NeedsMonitoring =>
      (CurrentStatus & (ExecutionStatus.Idle | ExecutionStatus.Finished | ExecutionStatus.Completed | ExecutionStatus.Error | ExecutionStatus.Exception | ExecutionStatus.ManuallyTerminated)) == 0;
  }

  /// <summary>
  /// The state of an instance the workflow services do not know.
  /// </summary>
  [Serializable]
  public class UnknownStateRepresentation : SlimStateRepresentation
  {
    public override bool NeedsMonitoring => false;
  }
}
