/*
 * Code-behind for the change-password page, which only authenticated users may load. On load it
 * moves a pending validation error from the session into the page messages. When the
 * commonPassword query flag is 1, it shows a warning and then removes the flag from the request's
 * query string.
 */
using System;
using System.Reflection;
using System.Security.Permissions;
using System.Web;
using RentaRel.Identity.Provider.WebUI.Resources;

namespace Account.Web
{
    public class ChangePassword : RentaRel.Framework.Web.BasePage
    {
        protected RentaRel.Identity.Provider.WebControls.Account.LoginPasswordControls.ChangePasswordNavigation m_changePass;

        /// <summary>
        /// The PrincipalPermission demand throws a SecurityException when the current principal is
        /// not authenticated.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Authenticated = true)]
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["ValidateRequestError"] != null)
            {
                AddErrorMessage(Session["ValidateRequestError"].ToString());
                // The error is removed after it is shown, so it appears only once.
                Session.Remove("ValidateRequestError");
            }

            if (Request.QueryString.Get("commonPassword") == "1")
            {
                AddWarningMessage(UserIntegrationWeb.PasswordIsCommonlyUsed);
                
                //this must be done to modify query string such that it does not throw exceptions when redirecting again...
                PropertyInfo isreadonly =
                    typeof(System.Collections.Specialized.NameValueCollection).GetProperty("IsReadOnly",
                        BindingFlags.NonPublic | BindingFlags.Instance);
                
                // make collection editable
                if (isreadonly == null) return;
                // Request.QueryString is read-only, so its non-public IsReadOnly flag is cleared
                // through reflection before Remove. Without that step Remove would throw; if the
                // property is not found, the method returns with the warning already added.
                isreadonly.SetValue(HttpContext.Current.Request.QueryString, false, null);
 
                // remove
                HttpContext.Current.Request.QueryString.Remove("commonPassword");
                    
                // make collection readonly again
                isreadonly.SetValue(HttpContext.Current.Request.QueryString, true, null);
            }
        }
    }
}
