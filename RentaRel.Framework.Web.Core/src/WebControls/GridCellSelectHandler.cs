/*
 * Cell callback naming a cell by row ID and column data field; IGrid.CellSelected holds one.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
    public delegate void GridCellSelectHandler(string a_rowId, string a_columnDataField);
}
