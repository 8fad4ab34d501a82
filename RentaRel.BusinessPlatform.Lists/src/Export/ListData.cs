using System.Collections.Generic;
using System.Data;
using System.Linq;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Lists.Columns;
using RentaRel.BusinessPlatform.Lists.ControlDefinition;

namespace RentaRel.BusinessPlatform.Lists.Export {
  /// <summary>
  /// The rows and columns of a list an export writes, with the list's title (worked out where the export runs).
  /// </summary>
  public class ListData {
    public ListData(ListDefinition a_definition, IEnumerable<DataRow> a_rows, List<ColumnInfo> a_columns, IDynamicValueContext a_context, ExportListActionData a_actionData) {
      Title = a_definition.Title.GetValueOrDefault(a_context);
      Rows = a_rows.ToList();
      Columns = a_columns;
    }

    public string Title { get; }

    public List<DataRow> Rows { get; }

    public List<ColumnInfo> Columns { get; }

    /// <summary>
    /// A column exported: its data column and the header the list shows for it (the column's name without one).
    /// </summary>
    public class ColumnInfo {
      public ColumnInfo(string a_columnName, VisualColumnDefinition a_definition, IDynamicValueContext a_context) {
        ColumnName = a_columnName;
        Header = a_definition.HeaderText.GetValueOrDefault(a_context, a_columnName);
      }

      public string ColumnName { get; }

      public string Header { get; }
    }
  }
}
