/*
 * Base page for pages that need a known user. Before the page initializes, it installs the current
 * authorization user as the thread principal. On load, it redirects to the rights-unavailable page
 * when there is no current user.
 */
using System;
using System.Security.Principal;
using System.Threading;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Framework.Log;
using RentaRel.Framework.Web;
using System.Web;

namespace Role.Web.Pages
{
    public class VipBasePage : BasePage
    {
        protected virtual void Page_Load(object a_sender, EventArgs a_eventArgs)
        {
            if (AuthorizationProviderFactory.CurrentUser == null)
            {
                // TrimEnd avoids a double slash when the application path is the root.
                HttpContext.Current.Response.Redirect(HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/Pages/RightUnavailable.aspx");
            }

        }

        protected void Page_PreInit(object a_sender, EventArgs a_eventArgs)
        {
            if (AuthorizationProviderFactory.CurrentUser != null)
            {
                    // Set in PreInit so that later role checks on the thread see this user; the as
                    // cast yields null when the user is not a UserInfo.
                    Thread.CurrentPrincipal = AuthorizationProviderFactory.CurrentUser as UserInfo;               
            }
        }
    }
}
