// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using RentaRel.VersionServer;

namespace RentaRel.WorkflowStateMachine.Definition
{
  /// <summary>
  /// A workflow definition: its variables, its states and, in each state, the actions that lead on to another
  /// state. An instance starts at <see cref="StartState"/>; a state with no actions ends it.
  /// </summary>
  [Serializable]
  public class WorkflowDefinition : CompositeActivity, IWorkflowSignature
  {
    public string StartState { get; set; }

    public List<StateDefinition> States { get; } = new List<StateDefinition>();

    /// <summary>
    /// Gets the variables the definition declares.
    /// </summary>
    public List<VariableDefinition> Variables { get; } = new List<VariableDefinition>();

    IEnumerable<VariableDefinition> IWorkflowSignature.Variables => Variables;

    public StateDefinition FindState(string a_name)
    {
      return States.FirstOrDefault(a_state => a_state.Name == a_name);
    }

    public IEnumerable<VariableDefinition> GetVariables() => Variables;

    /// <summary>
    /// Reads the definition from its XML element.
    /// </summary>
    public virtual void ReadXml(XElement a_element)
    {
      Name = (string)a_element.Attribute("Name");
      StartState = (string)a_element.Attribute("StartState");
      foreach (var variable in a_element.Elements("Variables").Elements("Variable"))
      {
        Variables.Add(new VariableDefinition(
          (Runtime.Variables.Access)Enum.Parse(typeof(Runtime.Variables.Access), (string)variable.Attribute("Access") ?? "Variable"),
          (string)variable.Attribute("Name"),
          Type.GetType((string)variable.Attribute("Type") ?? "System.String", true),
          (bool?)variable.Attribute("AllowNulls") ?? true));
      }
      foreach (var state in a_element.Elements("States").Elements("State"))
      {
        var definition = new StateDefinition { Name = (string)state.Attribute("Name") };
        definition.Actions.AddRange(state.Elements("Action").Select(a_action => new ActionDefinition { Code = (string)a_action.Attribute("Code"), Target = (string)a_action.Attribute("Target") }));
        States.Add(definition);
      }
    }

    /// <summary>
    /// Writes the definition to its XML element.
    /// </summary>
    public virtual void WriteXml(XElement a_element)
    {
      a_element.SetAttributeValue("Name", Name);
      a_element.SetAttributeValue("StartState", StartState);
      a_element.Add(new XElement("Variables", Variables.Select(a_variable => new XElement("Variable",
        new XAttribute("Access", a_variable.Access), new XAttribute("Name", a_variable.ShortName),
        new XAttribute("Type", a_variable.Type.FullName), new XAttribute("AllowNulls", a_variable.AllowNulls)))));
      a_element.Add(new XElement("States", States.Select(a_state => new XElement("State", new XAttribute("Name", a_state.Name),
        a_state.Actions.Select(a_action => new XElement("Action", new XAttribute("Code", a_action.Code), new XAttribute("Target", a_action.Target)))))));
    }
  }

  /// <summary>
  /// A state of a definition and the actions that leave it.
  /// </summary>
  [Serializable]
  public class StateDefinition
  {
    public string Name { get; set; }

    public List<ActionDefinition> Actions { get; } = new List<ActionDefinition>();
  }

  /// <summary>
  /// An action of a state: its code and the state it leads to.
  /// </summary>
  [Serializable]
  public class ActionDefinition
  {
    public string Code { get; set; }

    public string Target { get; set; }
  }

  /// <summary>
  /// A variable a definition declares. Its <see cref="Name"/> is the full key (access and name, e.g. "In.Amount").
  /// </summary>
  [Serializable]
  public class VariableDefinition
  {
    public VariableDefinition(Runtime.Variables.Access a_access, string a_name, Type a_type, bool a_allowNulls, object a_defaultValue = null)
    {
      Access = a_access;
      ShortName = a_name;
      Type = a_type;
      AllowNulls = a_allowNulls;
      DefaultValue = a_defaultValue;
    }

    public Runtime.Variables.Access Access { get; }

    public string ShortName { get; }

    public string Name => new Runtime.Variables.Keys.FullKey(Access, ShortName).ToString();

    public Type Type { get; }

    public bool AllowNulls { get; }

    public object DefaultValue { get; }
  }

  /// <summary>
  /// The interface of a definition: its name and variables.
  /// </summary>
  public interface IWorkflowSignature
  {
    string Name { get; }

    IEnumerable<VariableDefinition> Variables { get; }
  }

  /// <summary>
  /// Selects a signature's variables by access.
  /// </summary>
  public static class WorkflowSignatureExtensions
  {
    /// <summary>
    /// Gets the variables with the access (inputs: <see cref="Runtime.Variables.Access.In"/>, outputs: Out).
    /// </summary>
    public static IEnumerable<VariableDefinition> Variables(this IWorkflowSignature a_signature, Runtime.Variables.Access a_access)
    {
      return a_signature.Variables.Where(a_variable => (a_variable.Access & a_access) == a_access);
    }
  }

  /// <summary>
  /// Reads and writes definitions as XML.
  /// </summary>
  public interface IWorkflowDefinitionSerializer
  {
    string Serialize(WorkflowDefinition a_definition);

    WorkflowDefinition Deserialize(string a_xml);

    IWorkflowSignature DeserializeSignature(string a_xml);
  }

}
