// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.WorkflowStateMachine.Definition;
using RentaRel.WorkflowStateMachine.Runtime.Variables.Collections;
using RentaRel.WorkflowStateMachine.Runtime.Variables.Keys;

namespace RentaRel.WorkflowStateMachine.Runtime.Variables
{
  /// <summary>
  /// The variables of an instance by full key.
  /// </summary>
  [Serializable]
  public class VariablesCollection : IEnumerable<KeyValuePair<FullKey, object>>
  {
    private readonly Dictionary<FullKey, object> m_values = new Dictionary<FullKey, object>();

    /// <summary>
    /// Builds the variables of a definition: each gets the input value of its name when one is given.
    /// </summary>
    public static VariablesCollection Create(IEnumerable<VariableDefinition> a_definitions, IDictionary<string, object> a_data)
    {
      var variables = new VariablesCollection();
      foreach (var definition in a_definitions)
      {
        object value;
        variables[new FullKey(definition.Access, definition.ShortName)] =
          a_data != null && a_data.TryGetValue(definition.ShortName, out value) ? value : definition.DefaultValue;
      }

      if (a_data != null)
      {
        // Data for no declared variable is kept as an instance variable.
        foreach (var item in a_data.Where(a_item => !variables.m_values.Keys.Any(a_key => a_key.Name == a_item.Key)))
          variables[new FullKey(Access.Variable, item.Key)] = item.Value;
      }

      return variables;
    }

    public object this[FullKey a_key]
    {
      get { return m_values.TryGetValue(a_key, out var value) ? value : null; }
      set { m_values[a_key] = value; }
    }

    public int Count => m_values.Count;

    public bool TryGetValue(FullKey a_key, out object a_value) => m_values.TryGetValue(a_key, out a_value);

    public bool Remove(FullKey a_key) => m_values.Remove(a_key);

    /// <summary>
    /// Gets the output variables by name.
    /// </summary>
    public INoAddDictionary<NameKey, object> Output =>
      new NoAddDictionary<NameKey, object>(m_values.Where(a_item => (a_item.Key.Access & Access.Out) == Access.Out).ToDictionary(a_item => NameKey.Create(a_item.Key.Name), a_item => a_item.Value));

    /// <summary>
    /// Gets all the variables by access and name.
    /// </summary>
    public IEnumerable<KeyValuePair<AccessNameKey, object>> CurrentScopeVariables =>
      m_values.Select(a_item => new KeyValuePair<AccessNameKey, object>(AccessNameKey.Create(a_item.Key.Access, a_item.Key.Name), a_item.Value)).ToList();

    /// <summary>
    /// Gets the variables by full key written as text.
    /// </summary>
    public IDictionary<string, object> ToStringKeyDictionary() => m_values.ToDictionary(a_item => a_item.Key.ToString(), a_item => a_item.Value);

    public IEnumerator<KeyValuePair<FullKey, object>> GetEnumerator() => m_values.GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }
}

namespace RentaRel.WorkflowStateMachine.Definition
{
  /// <summary>
  /// Turns declared variables into their run-time values.
  /// </summary>
  public static class VariableDefinitionExtensions
  {
    /// <summary>
    /// Gets each declared variable's default value by access and name.
    /// </summary>
    public static IDictionary<AccessNameKey, object> ToRuntimeValuesVariablesAccessNameKeyDictionary(this IEnumerable<VariableDefinition> a_definitions)
    {
      return a_definitions.ToDictionary(a_definition => AccessNameKey.Create(a_definition.Access, a_definition.ShortName), a_definition => a_definition.DefaultValue);
    }
  }
}
