using System.Collections.Generic;
using RentaRel.BusinessPlatform.Lists.Columns;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;
using RentaRel.BusinessPlatform.Lists.Filters;
using RentaRel.BusinessPlatform.Lists.Groups;

namespace RentaRel.BusinessPlatform.Lists.Strategies {
  /// <summary>
  /// What a list is built of: its data source columns, the columns it shows, its filters and their groups.
  /// </summary>
  public class Config {
    public List<IColumn> DataColumns { get; } = new List<IColumn>();

    public List<ColumnDefinition> Columns { get; } = new List<ColumnDefinition>();

    public List<BySubclassFlavour> FilterFields { get; } = new List<BySubclassFlavour>();

    public List<FilterGroupDefinition> Groups { get; } = new List<FilterGroupDefinition>();
  }
}
