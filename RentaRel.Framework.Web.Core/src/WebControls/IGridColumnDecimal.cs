/*
 * Grid column that adds a Format string for decimal values.
 */
using System.Device.Location;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IGridColumnDecimal : IGridColumn
    {
        string Format { get; set; }
    }
}
