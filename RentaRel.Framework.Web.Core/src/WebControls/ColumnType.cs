/*
 * Grid column display kinds used by IGridColumn.ColumnType; Normal is the default.
 */
using System.Web;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public enum ColumnType
    {
        Normal,

        CheckBox,
    }
}
