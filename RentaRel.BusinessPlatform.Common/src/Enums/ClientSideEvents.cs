using RentaRel.BusinessPlatform.Common.Attributes;

namespace RentaRel.BusinessPlatform.Common.Enums
{
  /// <summary>
  /// Client events a control posts back on; the number is the post-back argument, the text the DOM attribute.
  /// </summary>
  public enum ClientSideEvents
  {
    None,
    [StringValue("onchange")] Change,
    [StringValue("onchange")] Changed,
    [StringValue("onchange")] OnChange,
    [StringValue("onchange")] onChange,
    [StringValue("onchange")] OnChanged,
    [StringValue("onchange")] SelectedIndexChange,
    [StringValue("onblur")] Blur,
    RelationControlChanged,
    RelationControlRemoveValue
  }

  /// <summary>
  /// What a date-time picker edits.
  /// </summary>
  public enum DateTimeType
  {
    DateTime,
    DateTimeXml,
    Date,
    Time,
    TimeXml
  }
}
