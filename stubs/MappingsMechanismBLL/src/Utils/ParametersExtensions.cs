// Stand-in for the mappings engine (MappingsMechanismBLL, not in the tree).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MappingsMechanismBLL.Utils
{
  /// <summary>
  /// Checks and writes the arguments of a method called by reflection.
  /// </summary>
  public static class ParametersExtensions
  {
    /// <summary>
    /// Tells whether a parameter takes a value in (not a pure out parameter).
    /// </summary>
    public static bool IsInput(this ParameterInfo a_parameter) => !a_parameter.IsOut || a_parameter.ParameterType.IsByRef && !a_parameter.IsOut;

    /// <summary>
    /// Tells whether a parameter is passed by reference and not as out.
    /// </summary>
    public static bool IsRef(this ParameterInfo a_parameter) => a_parameter.ParameterType.IsByRef && !a_parameter.IsOut;

    /// <summary>
    /// Checks the arguments against the method's parameters: one for each, in order, of a fitting type.
    /// </summary>
    public static void ValidateParameters(string a_functionName, IDictionary<ParameterInfo, object> a_parameters, ParameterInfo[] a_parameterInfos)
    {
      if (a_parameters.Count != a_parameterInfos.Length)
        throw new ArgumentException(string.Format("Method '{0}' takes {1} arguments, {2} were given.", a_functionName, a_parameterInfos.Length, a_parameters.Count));

      foreach (var parameter in a_parameterInfos)
      {
        object value;
        if (!a_parameters.TryGetValue(parameter, out value))
          throw new ArgumentException(string.Format("Method '{0}' has no argument '{1}'.", a_functionName, parameter.Name));

        var type = parameter.ParameterType.IsByRef ? parameter.ParameterType.GetElementType() : parameter.ParameterType;
        if (value != null && !type.IsInstanceOfType(value))
          throw new ArgumentException(string.Format("Argument '{0}' of method '{1}' must be {2}, not {3}.", parameter.Name, a_functionName, type, value.GetType()));
      }
    }

    /// <summary>
    /// Writes back the ref and out values a call left in the argument array.
    /// </summary>
    public static void UpdateOutParameters(this IDictionary<ParameterInfo, object> a_parameters, object[] a_values)
    {
      var keys = a_parameters.Keys.ToArray();
      for (var i = 0; i < keys.Length && i < a_values.Length; i++)
      {
        if (keys[i].ParameterType.IsByRef)
          a_parameters[keys[i]] = a_values[i];
      }
    }

    /// <summary>
    /// Describes the arguments of a failed call: each parameter with its type and the value given.
    /// </summary>
    public static string ParametersErrorString(Type a_type, IDictionary<ParameterInfo, object> a_parameters, ParameterInfo[] a_parameterInfos)
    {
      return (a_type?.FullName ?? string.Empty) + "(" + string.Join(", ", a_parameterInfos.Select(a_parameter =>
      {
        object value;
        a_parameters.TryGetValue(a_parameter, out value);
        return string.Format("{0} {1} = {2}", a_parameter.ParameterType.Name, a_parameter.Name, value ?? "null");
      })) + ")";
    }
  }
}
