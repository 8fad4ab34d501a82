namespace RentaRel.BusinessPlatform.Lists.Columns.Interfaces {
  /// <summary>
  /// A column of a list's data source.
  /// </summary>
  public interface IColumn {
    /// <summary>
    /// Gets the column's name in the data source.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets the assembly-qualified name of the column's .NET type.
    /// </summary>
    string DataType { get; }

    /// <summary>
    /// Gets the name of the record's field the column is bound to.
    /// </summary>
    string DataBindingDataField { get; }
  }
}
