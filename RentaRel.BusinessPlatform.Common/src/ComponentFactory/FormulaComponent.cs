using System;
using System.Globalization;
using RentaRel.Framework.Formula;

namespace RentaRel.BusinessPlatform.Common.ComponentFactory
{
  /// <summary>
  /// A formula of a definition (e.g. of an action), calculated with the configuration of the place it runs in.
  /// </summary>
  [Serializable]
  public class FormulaComponent
  {
    public INode Root { get; set; }

    public TypedValue CalculateTypedValue(FormulaConfiguration a_configuration)
    {
      return new TypedValue(Root?.CalculateValue(a_configuration)?.Value);
    }
  }

  /// <summary>
  /// The value a formula gave.
  /// </summary>
  public class TypedValue
  {
    public TypedValue(object a_value)
    {
      Value = a_value;
    }

    public object Value { get; }

    public string StringValue => Convert.ToString(Value, CultureInfo.CurrentCulture);
  }
}
