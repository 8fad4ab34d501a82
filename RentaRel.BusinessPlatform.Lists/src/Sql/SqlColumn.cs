using System;
using RentaRel.BusinessPlatform.Lists.Columns;

namespace RentaRel.BusinessPlatform.Lists.Sql {
  /// <summary>
  /// A column of a list's SQL configuration.
  /// </summary>
  [Serializable]
  public class SqlColumn : ColumnDefinition {
  }
}
