using System;
using RentaRel.BusinessPlatform.Common.DynamicValues;

namespace RentaRel.BusinessPlatform.Lists.Columns {
  /// <summary>
  /// Where a column's text sits in its cell.
  /// </summary>
  public enum AlignHorizontal {
    None,
    Left,
    Center,
    Right
  }

  /// <summary>
  /// A column of the list's grid: its header, width, alignment and format.
  /// </summary>
  [Serializable]
  public class VisualColumnDefinition : ColumnDefinition {
    public Guid Id { get; set; }

    public DynamicValue<string> HeaderText { get; set; }

    public bool IsActionColumn { get; set; }

    public bool IsSortable { get; set; } = true;

    public bool Hidden { get; set; }

    public string Template { get; set; }

    public double HeaderWidth { get; set; }

    public AlignHorizontal Horizontal { get; set; }

    public AlignHorizontal HeaderHorizontalAlign { get; set; }
  }

  /// <summary>
  /// A column of amounts, shown as currency.
  /// </summary>
  [Serializable]
  public class ValueColumnDefinition : VisualColumnDefinition {
  }

  /// <summary>
  /// The column of check boxes a list selects its rows with.
  /// </summary>
  [Serializable]
  public class ColumnWithCheckBoxesDefinition : VisualColumnDefinition {
  }
}
