using System;
using RentaRel.WorkflowStateMachine.Definition;

namespace RentaRel.BusinessPlatform.Workflow.Activities.Services
{
  /// <summary>
  /// Builds the definition of a version with its sub-workflows merged in.
  /// </summary>
  public interface IWorkflowMergeService
  {
    (string Xml, Lazy<WorkflowDefinition> Definition) MergeWorkflow(Guid a_versionId);
  }
}
