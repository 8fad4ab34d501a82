using System;
using System.Collections;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.DynamicValues;

namespace RentaRel.BusinessPlatform.Common.Navigation.Parameters {
  /// <summary>
  /// The parameters a definition hands to the form or list it opens: values worked out when it opens.
  /// </summary>
  [Serializable]
  public class Parameters : List<Parameter> {
    /// <summary>
    /// The values by parameter name, worked out in <paramref name="a_context"/>; with <paramref name="a_skipEmpty"/>
    /// a parameter without a value of its own is left out (so a value given elsewhere under its name stays).
    /// </summary>
    public Hashtable CalculateParams(IDynamicValueContext a_context, bool a_skipEmpty = false) {
      var values = new Hashtable();
      foreach (var parameter in this) {
        if (a_skipEmpty && DynamicValue.IsNullOrEmpty(parameter.Value)) {
          continue;
        }
        values[parameter.Name] = parameter.Value?.GetValue(a_context);
      }
      return values;
    }
  }

  /// <summary>
  /// One named parameter.
  /// </summary>
  [Serializable]
  public class Parameter {
    public string Name { get; set; }

    public DynamicValue<object> Value { get; set; }
  }
}
