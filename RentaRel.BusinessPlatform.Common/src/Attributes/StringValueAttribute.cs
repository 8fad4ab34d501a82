using System;

namespace RentaRel.BusinessPlatform.Common.Attributes
{
  /// <summary>
  /// A text carried by an enum value (such as the DOM event a client event is bound to).
  /// </summary>
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class StringValueAttribute : Attribute
  {
    public StringValueAttribute(string a_value)
    {
      Value = a_value;
    }

    public string Value { get; }

    /// <summary>
    /// The text of the value's attribute, or its name when it has none.
    /// </summary>
    public static string GetValue(Enum a_value)
    {
      var field = a_value.GetType().GetField(a_value.ToString());
      var attribute = field == null ? null : (StringValueAttribute)GetCustomAttribute(field, typeof(StringValueAttribute));
      return attribute?.Value ?? a_value.ToString();
    }
  }
}
