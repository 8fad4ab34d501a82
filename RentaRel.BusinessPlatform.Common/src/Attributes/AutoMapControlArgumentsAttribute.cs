using System;
using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Common.Attributes
{
  /// <summary>
  /// Marks an options property that is passed to a client control as the argument named here.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class AutoMapControlArgumentsAttribute : Attribute
  {
    public AutoMapControlArgumentsAttribute(bool a_required, object a_defaultValue = null, string controlArgumentName = null)
    {
      Required = a_required;
      DefaultValue = a_defaultValue;
      ControlArgumentName = controlArgumentName;
    }

    public bool Required { get; }

    public object DefaultValue { get; }

    public string ControlArgumentName { get; }

    /// <summary>
    /// Pairs the argument name with the value (the default when null); a required argument is passed even with no value.
    /// </summary>
    public KeyValuePair<string, object> MapArgument(object a_value)
    {
      var value = a_value ?? DefaultValue;
      return new KeyValuePair<string, object>(ControlArgumentName, value);
    }
  }
}
