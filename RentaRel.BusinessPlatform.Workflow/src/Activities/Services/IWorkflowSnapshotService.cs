using System;

namespace RentaRel.BusinessPlatform.Workflow.Activities.Services
{
  /// <summary>
  /// Gives the snapshots instances run: the merged definition of a version, stored once per content.
  /// </summary>
  public interface IWorkflowSnapshotService
  {
    WorkflowSnapshot GetOrCreate(Guid a_versionId);

    WorkflowSnapshot LoadSnapshot(Guid a_snapshotId);
  }
}
