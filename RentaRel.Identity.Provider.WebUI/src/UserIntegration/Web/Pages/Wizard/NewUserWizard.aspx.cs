/*
 * New user wizard page, limited to role VIP_USER_EDT, that adds the message control to the page,
 * drops any stored request validation error without showing it, and appends its own stylesheet to
 * the base layout.
 */
using System;
using System.Security.Permissions;
using System.Text;
using RentaRel.Framework.Web;
using RentaRel.Framework.Web.Utility;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Wizard;

namespace UserIntegration.Web.Pages.Wizard
{
	public class NewUserWizard : BasePage
	{
		protected UserMessagesControl _userMessages;
		protected NewUserWizardNavigation m_navigator;

        public int ProfileId_TODO
        {
            // Returns -1 when ProfileId_TODO has never been set in view state; a stored int passes
            // through both conversions unchanged.
            get { return Convert.ToInt32((ViewState["ProfileId_TODO"] == null) ? -1 : Convert.ToInt32((ViewState["ProfileId_TODO"]))); }
            set { ViewState["ProfileId_TODO"] = value; }
        }

		[PrincipalPermissionAttribute(SecurityAction.Demand, Role = "VIP_USER_EDT")]
		protected void Page_Load(object sender, EventArgs e)
		{

			Controls.Add(UserMessagesControl);

			if (Session["ValidateRequestError"] != null)
				Session.Remove("ValidateRequestError");

		}

		public override string RegisterLayout()
		{
			StringBuilder l_stringBuilder = new StringBuilder();
			l_stringBuilder.Append(base.RegisterLayout());
			l_stringBuilder.Append(Web2Utility.RegisterCSS(this, "Css/WebBlue/Layout/Layout.css"));
			return l_stringBuilder.ToString();
		}
	}
}
