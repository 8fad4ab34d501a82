/*
 * Code-behind for a page open only to the VIP_USER_EDT role; it shows a request-validation error
 * kept in session.
 */
using System;
using System.Security.Permissions;
using RentaRel.Framework.Web;

namespace Account.Web
{
    public partial class UserAccounts : BasePage
    {

        [PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_USER_EDT")]
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["ValidateRequestError"] != null)
            {
                this.AddErrorMessage(Session["ValidateRequestError"].ToString());
                // Removing the key stops the same error from showing again on the next load.
                Session.Remove("ValidateRequestError");
            }
        }
    }
}
