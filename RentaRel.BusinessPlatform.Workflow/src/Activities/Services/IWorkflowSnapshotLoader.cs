using System;
using RentaRel.WorkflowStateMachine.Definition;

namespace RentaRel.BusinessPlatform.Workflow.Activities.Services
{
  /// <summary>
  /// Stores and reads snapshots in the database.
  /// </summary>
  public interface IWorkflowSnapshotLoader
  {
    WorkflowSnapshot GetOrCreate(Guid a_versionId, (string, Lazy<WorkflowDefinition>) a_definition, Guid a_id);

    WorkflowSnapshot Get(Guid a_snapshotId);
  }
}
