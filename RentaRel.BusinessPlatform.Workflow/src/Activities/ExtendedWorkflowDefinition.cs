using System;
using System.Collections.Generic;
using System.Linq;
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

    /// <summary>
    /// Reads the definition with its error handling workflow (a version id) and that workflow's input mappings.
    /// </summary>
    public override void ReadXml(XElement a_element)
    {
      base.ReadXml(a_element);
      var handler = (Guid?)a_element.Attribute("HandleExceptionWorkflow");
      if (handler != null)
        HandleExceptionWorkflow = new ConstantValue<VersionId>(new VersionId(handler.Value));
      HandleExceptionWorkflowInputMappings.AddRange(a_element.Elements("HandleExceptionWorkflowInputMappings").Select(a_mappings =>
      {
        var collection = new MappingsCollection();
        collection.AddRange(a_mappings.Elements("Mapping").Select(a_mapping => new Mapping { SourceDataSource = (string)a_mapping.Attribute("SourceDataSource"),
          Source = (string)a_mapping.Attribute("Source"), Target = (string)a_mapping.Attribute("Target") }));
        return collection;
      }));
    }

    public override void WriteXml(XElement a_element)
    {
      base.WriteXml(a_element);
      a_element.SetAttributeValue("HandleExceptionWorkflow", (HandleExceptionWorkflow as ConstantValue<VersionId>)?.Value?.Id);
      a_element.Add(HandleExceptionWorkflowInputMappings.Select(a_mappings => new XElement("HandleExceptionWorkflowInputMappings",
        a_mappings.Select(a_mapping => new XElement("Mapping", new XAttribute("SourceDataSource", a_mapping.SourceDataSource ?? string.Empty),
          new XAttribute("Source", a_mapping.Source), new XAttribute("Target", a_mapping.Target))))));
    }
  }
}
