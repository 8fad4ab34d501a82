using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.BusinessPlatform.Common.Web.Controls
{
    /// <summary>
    /// Renders content only, with no wrapping tag.
    /// </summary>
    public class ClientResourcesControl : WebControl
    {
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            //Nothing should be rendered here
        }
        public override void RenderEndTag(HtmlTextWriter writer)
        {
            //Nothing should be rendered here
        }
    }
}
