/*
 * Landing page for hierarchy-to-application editing. It is guarded by a role demand and shows,
 * once, any request-validation error message left in session.
 */
using System;
using System.Security.Principal;
using System.Security.Permissions;
using RentaRel.Framework.Web;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration;


namespace HierarchyToApplicationIntegration.Web
{
    public class _Default : BasePage
    {

        /// <summary>
        /// The demand is checked before the body runs, so a user without the role gets a security
        /// exception and never reaches the page logic.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        protected void Page_Load(object sender, EventArgs e)
        {

            if (Session["ValidateRequestError"] != null)
            {
                AddErrorMessage(Session["ValidateRequestError"].ToString());
                // Removing the key after showing the message keeps it from appearing again on the
                // next load.
                Session.Remove("ValidateRequestError");
            }
        }

        #region [protected & private]

        protected NavigationControl m_navigator;

        #endregion    
    }
}
