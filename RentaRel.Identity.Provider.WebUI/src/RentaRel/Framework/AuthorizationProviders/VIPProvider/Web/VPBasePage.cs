/*
 * Pages deriving from this take their ASP.NET theme from the AppTheme query value, falling back to
 * "Default". Theme may only be assigned during PreInit.
 */
using System;
using System.Web.UI;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web
{
    public abstract class VPBasePage : Page
    {
        protected virtual String DetermineTheme()
        {
            return Request.QueryString["AppTheme"] == null ? "Default" : Request.QueryString["AppTheme"];
        }

        protected override void OnPreInit(EventArgs e)
        {
            Theme = DetermineTheme();
            base.OnPreInit(e);
        }
    }
}
