using System.Device.Location;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// A toolbar button of the grid.
    /// </summary>
    public interface IGridButton
    {
        /// <summary>
        /// Button's content text, e.g: New, Edit, Delete, Add, etc.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// One or more CSS clas use black with create button, use add with add button.
        /// </summary>
        string CssClass { get; set; }

        /// <summary>
        /// Button's callback, when the button is clicked.
        /// </summary>
        string OnPress { get; set; }
    }
}
