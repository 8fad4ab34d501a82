/*
 * Code-behind for the system accounts page, which only principals in role VIP_USER_EDT may load;
 * it shows and then clears a pending validation error kept in the session.
 */
using System;
using System.Security.Permissions;
using RentaRel.Identity.Provider.WebUI.Resources;

namespace Account.Web
{
    public class SystemAccounts : RentaRel.Framework.Web.BasePage
    {
        protected RentaRel.Identity.Provider.WebControls.Account.SystemAccountNavigation m_navigator;

        /// <summary>
        /// The demand throws a SecurityException for principals outside role VIP_USER_EDT.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["ValidateRequestError"] != null)
            {
                var str = Session["ValidateRequestError"].ToString();
                AddErrorMessage(str);
                Session.Remove("ValidateRequestError");
            }
        }
    }
}
