/*
 * Renders an empty div with id DocumentMessage and no wrapper tag of its own. The empty
 * RenderBeginTag and RenderEndTag overrides suppress the control's outer element.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web;

namespace RentaRel.Identity.Provider.WebUI.Components
{
    /// <summary>
    /// Container kontrolki do tworzenia UI UserMessage dla elememntów AJAX
    /// </summary>
    public class UMContainer : BaseWebControl
    {
        protected override void OnPreRender(System.EventArgs e)
        {
            // The literal is added during PreRender, so it is always the last child rendered.
            LiteralControl lc = new LiteralControl("<div id=\"DocumentMessage\"></div>");

            Controls.Add(lc);

            base.OnPreRender(e);
        }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }
        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }
    }
}
