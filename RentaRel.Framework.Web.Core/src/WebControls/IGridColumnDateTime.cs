/*
 * Grid column that adds a Format string for date-time values.
 */
using System.Device.Location;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IGridColumnDateTime : IGridColumn
    {
        string Format { get; set; }
    }
}
