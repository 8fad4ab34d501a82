using System;
using RentaRel.BusinessPlatform.Common.DynamicValues;

namespace RentaRel.BusinessPlatform.Lists.Groups {
  /// <summary>
  /// A group of a list's filters, shown in columns and, when visible as a group, under a collapsible title.
  /// </summary>
  [Serializable]
  public class FilterGroupDefinition {
    public Guid Id { get; set; }

    public DynamicValue<string> Title { get; set; }

    public bool VisibleAsGroup { get; set; }

    public bool Collapsed { get; set; }

    public int FilterColumnNumber { get; set; } = 1;
  }
}
