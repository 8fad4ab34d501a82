/*
 * Code-behind for the applications page, restricted to role VIP_USER_EDT, that displays and then
 * clears a pending validation error kept in the session.
 */
using System;
using System.Security.Permissions;

namespace Application.Web
{

    public class _Default : RentaRel.Framework.Web.BasePage
    {
        protected RentaRel.Identity.Provider.WebControls.Application.NavigationControl m_navigator;

        /// <summary>
        /// Page_Load is private, and the PrincipalPermission demand throws a SecurityException for
        /// principals outside role VIP_USER_EDT.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        private void Page_Load(object sender, EventArgs e)
        {
            if (Session["ValidateRequestError"] != null)
            {
                AddErrorMessage(Session["ValidateRequestError"].ToString());
                Session.Remove("ValidateRequestError");
            }
        }

    }
}
