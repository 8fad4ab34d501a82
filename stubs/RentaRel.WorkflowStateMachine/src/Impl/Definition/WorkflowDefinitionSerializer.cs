// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;
using System.Xml.Linq;
using RentaRel.WorkflowStateMachine.Definition;

namespace RentaRel.WorkflowStateMachine.Impl.Definition
{
  /// <summary>
  /// Reads and writes definitions as XML: a "WorkflowDefinition" element whose "Type" attribute (optional) names the
  /// definition class.
  /// </summary>
  public class WorkflowDefinitionSerializer : IWorkflowDefinitionSerializer
  {
    public string Serialize(WorkflowDefinition a_definition)
    {
      var element = new XElement("WorkflowDefinition");
      if (a_definition.GetType() != typeof(WorkflowDefinition))
        element.SetAttributeValue("Type", a_definition.GetType().AssemblyQualifiedName);
      a_definition.WriteXml(element);
      return element.ToString();
    }

    public WorkflowDefinition Deserialize(string a_xml)
    {
      var element = XElement.Parse(a_xml);
      var typeName = (string)element.Attribute("Type");
      var definition = typeName == null ? new WorkflowDefinition() : (WorkflowDefinition)Activator.CreateInstance(Type.GetType(typeName, true));
      definition.ReadXml(element);
      return definition;
    }

    public IWorkflowSignature DeserializeSignature(string a_xml)
    {
      return Deserialize(a_xml);
    }
  }
}
