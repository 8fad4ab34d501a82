using System;
using System.Collections;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.DynamicValues;

namespace RentaRel.BusinessPlatform.Common.Navigation.Parameters {
  /// <summary>
  /// The parameters a definition hands to the form or list it opens or shows: each a name and a value worked out
  /// when they are handed over.
  /// </summary>
  [Serializable]
  public class Parameters : List<Parameter> {
    /// <summary>
    /// The parameters' values in <paramref name="a_context"/>, by name; <paramref name="a_skipEmpty"/> leaves out
    /// the parameters with no value.
    /// </summary>
    public Hashtable CalculateParams(IDynamicValueContext a_context, bool a_skipEmpty = false) {
      var values = new Hashtable();
      foreach (var parameter in this) {
        if (a_skipEmpty && DynamicValue.IsNullOrEmpty(parameter.Value))
          continue;
        values[parameter.Name] = parameter.Value?.GetValue(a_context);
      }
      return values;
    }
  }

  /// <summary>
  /// A named parameter of a definition.
  /// </summary>
  [Serializable]
  public class Parameter {
    public string Name { get; set; }

    public DynamicValue<object> Value { get; set; }
  }
}
