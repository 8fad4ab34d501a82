using System;
using System.Collections.Generic;
using System.Xml.Linq;
using MappingsMechanismBLL.Mappings;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.VersionServer;
using RentaRel.WorkflowStateMachine.Definition;

namespace RentaRel.BusinessPlatform.Workflow.Activities
{
  /// <summary>
  /// A definition of the business platform: adds the workflow that handles the definition's errors.
  /// </summary>
  [Serializable]
  public class ExtendedWorkflowDefinition : WorkflowDefinition
  {
    /// <summary>
    /// Gets or sets the version of the workflow started when an instance fails; none when <see langword="null"/>.
    /// </summary>
    public DynamicValue<VersionId> HandleExceptionWorkflow { get; set; }

    /// <summary>
    /// Gets the mappings that fill the inputs of the error handling workflow.
    /// </summary>
    public List<MappingsCollection> HandleExceptionWorkflowInputMappings { get; } = new List<MappingsCollection>();

    /// <summary>
    /// Gets or sets the form shown for the workflow.
    /// </summary>
    public DynamicValue<VersionId> PreviewForm { get; set; }
  }
}
