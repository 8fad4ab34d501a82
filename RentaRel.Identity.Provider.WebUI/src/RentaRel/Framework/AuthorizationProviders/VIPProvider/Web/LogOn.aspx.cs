/*
 * Signs a user in for an application that sent it here, then hands the request on to
 * AfterLogOn.aspx. Page_Load reads the application id, address and relay state from the query
 * string on every request, and checks that the address belongs to the application. It also sets
 * the texts of the log-on control. When log-on succeeds, the session and forms cookie are reset
 * and the relay state may be redirected to the change-password page. The request is then
 * transferred, with this page's public properties set. When log-on fails, the first pending
 * message is attached to the page as an invalid custom validator.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using RentaRel.Framework.AuthorizationProviders.Impl.Web.CommonControls;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Binding.Post;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Errors;
using RentaRel.Identity.Provider.WebControls.Utility;
using RentaRel.Identity.Provider.WebUI.MAIS.Providers.Lang;
using RentaRel.Identity.Provider.WebUI.Resources;
using RentaRel.Framework.UserMessages;
using MessageContainer = RentaRel.Framework.UserMessages.MessageContainer;
using RentaRel.Framework.Web.WebControls;


namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web
{
    public partial class LogOn : VPBasePage , ILogOnPage
    {
        #region Properties
        
        public Int32 AppId { get; set; }

        public Uri AppUrl { get; set; }

        public String RelayState { get; set; }

        public String AccountName { get; set; }
        #endregion

        protected void Page_Load(Object a_sender, EventArgs a_eventArgs)
        {

            AppId = Convert.ToInt32(Request.QueryString["AppId"]);

            AppUrl = new Uri(Request.QueryString["AppUrl"]);

            // The signed response goes only to an address registered for the application.
            if (PostRequestParser.GetApplicationId(AppUrl.ToString()) != AppId.ToString())
                throw new RequestTokenException(ErrorCodes.SAMLRequestTokenHasInvalidAddress);

            // Taken as given and may be null when the query string has no RelayState.
            RelayState = Request.QueryString["RelayState"];

            m_logOnControl.EnableEmptyPassword = AuthorizationProviderFactory.AllowEmptyPassword;

            m_logOnControl.PasswordLabelText = UserIntegrationWeb.Password;
            m_logOnControl.UserNameLabelText = UserIntegrationWeb.Login;
            m_logOnControl.LoginButtonText = UserIntegrationWeb.SignIn;
            m_logOnControl.UserNameRequiredErrorMessage = UserIntegrationWeb.LoginRequired;
            m_logOnControl.PasswordRequiredErrorMessage = UserIntegrationWeb.PasswordRequired;

            // The comparison is exact and case-sensitive. The cast assumes the label's parent is
            // an HtmlControl.
            if (WebConfigurationManager.AppSettings["EnvironmentType"] == "Developer")
            {
                ((HtmlControl)m_defaultCredentialsInfo.Parent).Style.Add(HtmlTextWriterStyle.Display, "block");
                m_defaultCredentialsInfo.Text = "<span>" + UserIntegrationWeb.DefaultCredentialsInfo + "</span>";
            }
        }


        protected void LogOnControlLoggedIn(Object a_sender, EventArgs a_e)
        {
            // The user name is captured before the session is reset.
            AccountName = m_logOnControl.UserName;

            // The old session is abandoned first, and only then is a fresh session id issued.
            SessionHelper.AbandonSession(Context);

            SessionHelper.ReplaceSessionID(Context);

            // This drops any forms-authentication cookie already added to this response.
            Context.Response.Cookies.Remove(FormsAuthentication.FormsCookieName);

            // A pending "-5" message code overrides the relay state with the change-password page.
            if (MessageContainer.MessageCodeMechanism.CurrentCodes.Contains("-5"))
                RelayState = "Pages/Account/ChangePassword.aspx?commonPassword=1";

            // Server.Transfer ends the current response, so code placed after it does not run.
            Server.Transfer("AfterLogOn.aspx");
        }
     
        protected void LogOnControlLogginError(Object a_sender, EventArgs a_e)
        {
            // Without the placeholder no validator is added, but the messages below are still
            // cleared.
            if (m_emptyControl != null)
            {
                InformationValidator invalidationValidator = new InformationValidator(VALIDATOR_TYPE._CUSTOM);

                // The first pending message is used when there is one; otherwise the generic
                // invalid-login text is used.
                String error = (MessageContainer.MessageCodeMechanism.ContainsMessages ? MessageContainer.MessageCodeMechanism.CurrentMessages.First() : AuthorizationProviders_VIPMembershipProvider.InvalidLoginOrPassword);

                invalidationValidator.ErrorMessage = error;

                invalidationValidator.IsValid = false;

                // The validator is marked invalid so it counts as a failed validation, yet hidden
                // so its own text does not render where it is placed.
                invalidationValidator.Visible = false;

                m_emptyControl.Controls.Add(invalidationValidator);
            }

             // Clearing the messages keeps them from being shown again on a later request.
             MessageContainer.MessageCodeMechanism.ClearMessages();

            // The control's own failure text is blanked so only the validator carries the error.
            m_logOnControl.FailureText = string.Empty;
        }
    }
}
