using System;
using System.Device.Location;
using System.Web.UI;

using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Column whose cells are controls built per row.
    /// </summary>
    public interface IGridColumnCustomControl : IGridColumn
    {
        /// <summary>
        /// Delegate to render the custom control for column
        /// </summary>
        CustomControlRenderHandler CustomControlRender { get; set; }
    }
}
