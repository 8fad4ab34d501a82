/*
 * Groups client-side behaviours for a control: resize, drag and drop settings objects, plus
 * Controls, ClientID, size, CSS class and style. These last members match ones that
 * System.Web.UI.WebControls.WebControl already has.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IClientBehavior : IClientBehaviorMethod
    {
        ControlCollection Controls { get; }

        string ClientID { get; }

        IResizeable Resize { get; set; }

        IDraggable Drag { get; set; }

        IDroppable Drop { get; set; }

        Unit Width { get; set; }

        Unit Height { get; set; }

        bool DocumentReady { get; set; }

        string CssClass { get; set; }

        CssStyleCollection Style { get; }
    }
}
