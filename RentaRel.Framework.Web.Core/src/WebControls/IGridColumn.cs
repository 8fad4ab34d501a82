using System.Data;
using System.Device.Location;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// One grid column: its data field, header and display.
    /// </summary>
    public interface IGridColumn
    {
        /// <summary>
        /// The width of column. In default Unit.Empty the with of column depend on other columns with Unit.Empty as width, <br/> If all columns have Unit.Empty, <br/>The width of columns  is spaced evenly to fill the entire grid horizontally.
        /// </summary>
        Unit Width { get; set; }

        /// <summary>
        /// When DataSource is DataTable or array table DataField is column name
        /// </summary>
        string DataField { get; set; }

        /// <summary>
        /// HeaderText of the column header.
        /// </summary>
        string HeaderText { get; set; }

        /// <summary>
        /// Capable of sorting this column default is false
        /// </summary>
        bool Sortable { get; set; }

        /// <summary>
        /// Align of cell.
        /// </summary>
        string Align { get; set; }

        /// <summary>
        /// Align of column header.
        /// </summary>
        string HeaderAlign { get; set; }

        /// <summary>
        /// Column display type.
        /// </summary>
        ColumnType ColumnType { get; set; }

        /// <summary>
        /// Column edit type, e.g. textbox, like dropdownlist.
        /// </summary>
        string EditType { get; set; }

        /// <summary>
        /// Returns string representation of column value
        /// </summary>
        /// <param name="a_Value"></param>
        /// <returns></returns>
        string ToString(object a_Value);
    }
}
