using System;
using System.Collections.Generic;
using MappingsMechanismBLL.Mappings;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.VersionServer;
using RentaRel.WorkflowStateMachine.Definition;

namespace RentaRel.BusinessPlatform.Workflow.Activities
{
  /// <summary>
  /// An activity that runs another definition as part of this one; merged into the definition before it runs.
  /// </summary>
  [Serializable]
  public class InvokeSubWorkflowSynchronousActivity : Activity
  {
    /// <summary>
    /// Gets or sets the version of the definition run.
    /// </summary>
    public DynamicValue<VersionId> WorkflowVersionId { get; set; }

    public List<MappingsCollection> InputMappings { get; } = new List<MappingsCollection>();

    public List<MappingsCollection> OutputMappings { get; } = new List<MappingsCollection>();

    public bool SubmitInputChanges { get; set; }

    public bool SubmitOutputChanges { get; set; }
  }
}
