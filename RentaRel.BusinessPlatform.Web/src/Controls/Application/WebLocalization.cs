/*
 * Emits, once per page, a client script that creates a global localization object pointing at the
 * web localization service, and renders no markup of its own.
 */
using System;
using System.Text;
using System.Web.UI;

namespace RentaRel.BusinessPlatform.Web.Controls.Application
{
    public class WebLocalization : RentaRel.BusinessPlatform.Common.Web.Controls.BaseWebControl
    {
        #region Stringi

        private const string WEB_LOCALIZATION_URL = "~/localization.svc/web";

        #endregion

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The check and the registration use the same type and key, so several instances on
            // one page add the script only once.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(
                typeof(WebLocalization),
                "RentaRel.BusinessPlatform.Application.Impl.Controls.WebLocalization"))
            {
                var sb = new StringBuilder();
                sb.AppendFormat("var localization = new Localization('{0}');", ResolveClientUrl(WEB_LOCALIZATION_URL));

                this.Page.ClientScript.RegisterClientScriptBlock(
                    typeof(WebLocalization),
                    "RentaRel.BusinessPlatform.Application.Impl.Controls.WebLocalization",
                    sb.ToString(),
                    true);
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            this.RenderContents(writer);
        }
    }
}
