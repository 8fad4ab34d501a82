using System;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web.Core.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// A column of a <see cref="GridControl"/>: the data field shown, its header and whether it sorts.
  /// </summary>
  public class GridControlColumn : IGridColumn
  {
    public Unit Width { get; set; }
    public string DataField { get; set; }
    public string HeaderText { get; set; }
    public bool Sortable { get; set; }
    public string Align { get; set; }
    public string HeaderAlign { get; set; }
    public ColumnType ColumnType { get; set; }
    public string EditType { get; set; }

    public string ToString(object a_Value)
    {
      return a_Value == null || a_Value == DBNull.Value ? string.Empty : Convert.ToString(a_Value);
    }
  }
}
