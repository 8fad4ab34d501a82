/*
 * Entry page for role administration. It is limited to the VIP_USER_EDT role and reports, once,
 * any request-validation error stored in session.
 */
using System;
using System.Security.Principal;
using System.Security.Permissions;
using RentaRel.Framework.Web;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Role.Role;


namespace Role.Web
{
    public class DefaultRole : BasePage
    {

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        protected void Page_Load(object sender, EventArgs e)
        {

            if (Session["ValidateRequestError"] != null)
            {
                AddErrorMessage(Session["ValidateRequestError"].ToString());
                // Removing the key after showing it keeps the message from reappearing.
                Session.Remove("ValidateRequestError");
            }

        }

        protected RoleNavigation m_RoleNavigator;
    }
}
