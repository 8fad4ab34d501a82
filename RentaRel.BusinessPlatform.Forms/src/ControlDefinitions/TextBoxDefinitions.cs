using System;
using RentaRel.BusinessPlatform.Common.Attributes;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions.Abstract;
using RentaRel.BusinessPlatform.Forms.Enums;
using RentaRel.Framework.Formula;

namespace RentaRel.BusinessPlatform.Forms.ControlDefinitions
{
  /// <summary>
  /// Marks a date-time format that holds a date (as against a time of day only).
  /// </summary>
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class IsDateFormatAttribute : Attribute
  {
    /// <summary>
    /// Whether the format value carries the attribute.
    /// </summary>
    public static bool Test(Enum a_value)
    {
      var field = a_value.GetType().GetField(a_value.ToString());
      return field != null && IsDefined(field, typeof(IsDateFormatAttribute));
    }
  }

  /// <summary>
  /// A date and/or time picker; its format decides which parts are shown and read.
  /// </summary>
  [Serializable]
  public class DateTimeSelectorDefinition : TextBoxDefinition
  {
    /// <summary>
    /// The formats of the picker, each with its client (Kendo) pattern.
    /// </summary>
    public enum Formats
    {
      [StringValue("yyyy-MM-dd HH:mm:ss"), IsDateFormat] DateTimeFull,
      [StringValue("yyyy-MM-dd HH:mm"), IsDateFormat] DateTimeNoSeconds,
      [StringValue("yyyy-MM-dd"), IsDateFormat] DateOnly,
      [StringValue("HH:mm")] TimeNoSeconds,
      [StringValue("HH:mm:ss")] TimeFull
    }

    public Formats Format { get; set; }

    public bool HideInReadOnlyMode { get; set; }

    /// <summary>
    /// The .NET pattern of a format; the client patterns of these formats use tokens .NET reads alike.
    /// </summary>
    public static string ConvertFormJsDateTimeFormatToCShartaDateTimeFormat(Formats a_format)
    {
      return StringValueAttribute.GetValue(a_format);
    }
  }

  /// <summary>
  /// A decimal number field, shown in a default, built-in or custom Kendo number format.
  /// </summary>
  [Serializable]
  public class DecimalTextBoxDefinition : TextBoxDefinition
  {
    public NumberRangeLimitation RangeLimitation { get; set; }

    public bool ShowSpinners { get; set; }

    public KendoFormats Format { get; set; }

    public string CustomFormat { get; set; }
  }

  /// <summary>
  /// A percent field over a decimal one, within bounds, stored as a fraction when asked.
  /// </summary>
  [Serializable]
  public class PercentTextBoxDefinition : DecimalTextBoxDefinition
  {
    public decimal DecimalMinValue { get; set; }

    public decimal DecimalMaxValue { get; set; } = 100;

    public bool ConvertToFraction { get; set; }
  }

  [Serializable]
  public class GuidTextBoxDefinition : TextBoxDefinition
  {
  }

  /// <summary>
  /// A text field typed through a mask (<see cref="Validation"/>), possibly left shorter than the mask.
  /// </summary>
  [Serializable]
  public class MaskedTextBoxDefinition : TextBoxDefinition
  {
    public string Validation { get; set; }

    public bool AllowShorter { get; set; }
  }

  /// <summary>
  /// A field showing the value of a formula, as text of the given kind.
  /// </summary>
  [Serializable]
  public class FormulaTextBoxDefinition : DataBoundControlDefinition
  {
    public INode Formula { get; set; }

    public INode Format { get; set; }

    public TextBoxType TextBoxType { get; set; }

    public int Precision { get; set; }

    public int NumberOfLines { get; set; } = 1;

    public bool HTMLEncode { get; set; } = true;

    public string DestinationType { get; set; }
  }

  /// <summary>
  /// An HTML editor field.
  /// </summary>
  [Serializable]
  public class EditorDefinition : DataBoundControlDefinition
  {
    public int ControlHeight { get; set; }

    public bool Resizable { get; set; }
  }
}

namespace RentaRel.BusinessPlatform.Forms.Enums
{
  /// <summary>
  /// Which number format a decimal field is shown in.
  /// </summary>
  public enum KendoFormats
  {
    DefaultFormat,
    Builtin,
    CustomFormat
  }

  /// <summary>
  /// What kind of value a formula field shows.
  /// </summary>
  public enum TextBoxType
  {
    STRING,
    DECIMAL,
    DATE
  }
}
