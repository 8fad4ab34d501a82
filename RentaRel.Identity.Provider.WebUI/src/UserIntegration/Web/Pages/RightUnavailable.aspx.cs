/*
 * Page shown when access is refused: a visitor with no current user is told to log in and sees the
 * logon button, while a logged-in user is told the page is not permitted and sees no button.
 */
using System;
using System.Web.UI.WebControls;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.Web;
using RentaRel.Identity.Provider.WebUI.Resources;

namespace UserIntegration.Web.Pages
{
	public class RightUnavailable : BasePage
	{
		protected Label m_RighUnavaible;
		protected Button m_LoginButton;

		#region Overrides

		protected override void OnInit(
			EventArgs a_e)
		{
			base.OnInit(a_e);
			// Caption set during init, ahead of Page_Load.
			m_LoginButton.Text = UserIntegrationWeb.LogonPage;
		}

		#endregion
		
		protected void Page_Load(
			object a_sender,
			EventArgs a_e)
		{

			Title = UserIntegrationWeb.RightUnavaible;

			var l_CurrentUserIsEmpty = AuthorizationProviderFactory.CurrentUser == null;
			m_RighUnavaible.Text = l_CurrentUserIsEmpty
									   ? UserIntegrationWeb.UserNotLoggedIn
									   : UserIntegrationWeb.RightUnavaibleForPage;
			m_LoginButton.Visible = l_CurrentUserIsEmpty;
		}
	}
}
