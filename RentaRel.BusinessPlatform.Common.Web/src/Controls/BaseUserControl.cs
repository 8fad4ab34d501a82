/*
 * User control base whose output is suppressed when ShoudlRender is false; the control still goes
 * through the page lifecycle, and only Render is skipped.
 */
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;

namespace RentaRel.BusinessPlatform.Common.Web.Controls
{
    public class BaseUserControl : UserControl, IPartialRender
    {
        protected override void Render(HtmlTextWriter writer)
        {
            if (this.ShoudlRender)
            {
                base.Render(writer);
            }
        }

        public virtual bool ShoudlRender { get; set; } = true;
    }
}
