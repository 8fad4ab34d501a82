/*
 * Builds a Control from one DataRow; IGridColumnCustomControl holds one per column.
 */
using System.Data;
using System.Web.UI;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public delegate Control CustomControlRenderHandler(DataRow a_dr);
}
