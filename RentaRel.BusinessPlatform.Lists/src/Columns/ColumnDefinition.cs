using System;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;

namespace RentaRel.BusinessPlatform.Lists.Columns {
  /// <summary>
  /// A column shown by a list.
  /// </summary>
  [Serializable]
  public class ColumnDefinition {
    /// <summary>
    /// Gets or sets the data source column shown.
    /// </summary>
    public IColumn Column { get; set; }

    /// <summary>
    /// Gets or sets the name of the column in the list's data.
    /// </summary>
    public string ColumnName { get; set; }

    /// <summary>
    /// Gets or sets the display format of the column's values (a mask name, a .NET format or "M:" and a format).
    /// </summary>
    public string DataFormatString { get; set; }

    /// <summary>
    /// Tells whether the column shows a data source column.
    /// </summary>
    public bool HasDataColumn => Column != null;
  }

  /// <summary>
  /// A column added to a web list (e.g. by a filter).
  /// </summary>
  [Serializable]
  public class WebColumnDefinition : ColumnDefinition {
  }
}
