/*
 * One context menu entry with text, tooltip, Url, image path and CSS class, plus a Seperator flag.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IContextMenuItem
    {
        string Text { get; set; }

        string Tooltip { get; set; }

        System.Uri Url { get; set; }

        string Image { get; set; }

        bool Seperator { get; set; }

        string CssClass { get; set; }
    }
}
