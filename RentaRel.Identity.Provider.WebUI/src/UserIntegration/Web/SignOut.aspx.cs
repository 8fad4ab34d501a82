/*
 * Sign-out page: it forbids caching of the response, clears navigation state for the session,
 * abandons the session, removes the forms authentication ticket and redirects to VIP.LogOut.
 */
using System;
using System.Web.Security;
using RentaRel.Framework.Web;
using RentaRel.Framework.Web.Core.Navigation;
using QueryNavigator = RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using WControls = RentaRel.Identity.Provider.WebControls;


namespace UserIntegration.Web
{
    public class SignOut : BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Cache.SetNoServerCaching();

            Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);

            Response.Cache.SetNoStore();

            Response.Cache.SetExpires(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));

            // Cleared before the session is abandoned, while the session id still names the state
            // to drop.
            QueryNavigator.StateManagerFactory.Instance.ClearAll(Context.Session.SessionID);
            WControls.Utility.SessionHelper.AbandonSession(Context);
            FormsAuthentication.SignOut();
            Response.Redirect("VIP.LogOut");

        }
    }
}
