/*
 * Lets a signed-in user pick which of their account's profiles to present to an application, then
 * answers that application with a SAML response posted to its address. Page_Load runs on every
 * request and rebuilds the application id, address, relay state and initial profile from the query
 * string, so both click handlers can rely on them during postbacks. On the first request only, the
 * drop-down is filled with the account's profiles for the application as of today, and the profile
 * named in the query string is preselected. Select sends the chosen profile; Back sends the
 * initial profile, or none.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using RentaRel.Identity.Provider.WebUI.Resources;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Binding;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Binding.Post;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.CertificateProvider;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Errors;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Protocol;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Framework.Environment;
using Role.ServiceLayer;
using Role.ServiceLayer.Interfaces;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web
{
    public partial class ChangeUnit : VPBasePage {
        #region Properties

        private Int32 AppId { get; set; }

        private Uri AppUrl { get; set; }

        public String RelayState { get; set; }

        public String AccountName { get; set; }

        public String InitialProfileId { get; set; }

        #endregion

        protected void Page_Load(Object a_sender, EventArgs a_e)
        {
            m_btCheckProfile.Text = UserIntegrationWeb.Select;
            m_btBack.Text = UserIntegrationWeb.BackToMainPage;

            // If the current user is not a UserInfo, the cast yields null and the check below
            // rejects the request.
            var userInfo = AuthorizationProviderFactory.CurrentUser as UserInfo;

            if (userInfo?.AccountInfo == null)
                throw new InvalidOperationException("Incorrect user state");

            AccountName = userInfo.AccountInfo.Name;

            // A missing AppId converts to 0, while a non-numeric value throws a FormatException.
            AppId = Convert.ToInt32(Request.QueryString["AppId"]);

            // A missing AppUrl makes the Uri constructor throw, and so does a relative address.
            AppUrl = new Uri(Request.QueryString["AppUrl"]);

            // The signed response goes only to an address registered for the application.
            if (PostRequestParser.GetApplicationId(AppUrl.ToString()) != AppId.ToString())
                throw new RequestTokenException(ErrorCodes.SAMLRequestTokenHasInvalidAddress);

            // The relay state is always the application root here, whatever the query string
            // holds.
            RelayState = System.Web.VirtualPathUtility.ToAbsolute("~/");

            InitialProfileId = Request.QueryString["InitialProfileId"];

            // Filling the list only on the first request avoids adding the items a second time on
            // postback, and keeps the user's choice from being reset to InitialProfileId.
            if (!IsPostBack)
            {
                InitProfileList();

                TrySetCurrnetProfile();
            }
        }

        #region Metody prywatne

        private void InitProfileList()
        {
            // Each item shows the profile name, and its value is the profile Id as a string, which
            // the click handler later converts back with Convert.ToInt32.
            foreach (ProfileDT item in ObjectBuilder.GetInstance<IProfileServices>().Find_WCF(AccountName, AppId, DateTimeApp.Today))
                m_ddlProfileLst.Items.Add(new ListItem(item.Name, item.Id.ToString()));         
        }

        private void TrySetCurrnetProfile()
        {
            if (String.IsNullOrEmpty(InitialProfileId))
                return;

            // The id is checked before it is assigned, because setting SelectedValue to a value
            // that is not in the list throws.
            if (m_ddlProfileLst.Items.FindByValue(InitialProfileId) != null) 
                m_ddlProfileLst.SelectedValue = InitialProfileId;
        }

        #endregion

        #region EventHandlers

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The handlers are attached in OnInit so they are in place before ASP.NET raises
            // postback click events.
            m_btCheckProfile.Click += m_btCheckProfile_Click;
            m_btBack.Click += m_btBack_Click;
        }

        private void m_btCheckProfile_Click(Object a_sender, EventArgs a_e)
        {
            // An empty list leaves SelectedValue empty, and the page then simply renders again
            // without sending a response.
            if (!ProfileValidate())
                return;

            IProtocolGenerate responseGenerator = new SAMLResponseGenerator(AppId, AccountName, Convert.ToInt32(m_ddlProfileLst.SelectedValue), ObjectBuilder.GetInstance<ICertificateProvider>());
            IBindingBuilder postResponse = new SAMLPostResponseBuilder(AppUrl, RelayState, responseGenerator);

            postResponse.Send(Context);
        }

        private void m_btBack_Click(Object a_sender, EventArgs a_e)
        {
            Int32? defProfileId = null;

            // With InitialProfileId "7" and a listed profile 7, the response carries 7. If "7" is
            // not among the listed profiles, or no id was given, it carries null.
            if (!String.IsNullOrEmpty(InitialProfileId) && m_ddlProfileLst.Items.FindByValue(InitialProfileId) != null)
                defProfileId = Convert.ToInt32(InitialProfileId);

            IProtocolGenerate responseGenerator = new SAMLResponseGenerator(AppId, AccountName, defProfileId, ObjectBuilder.GetInstance<ICertificateProvider>());
            IBindingBuilder postResponse = new SAMLPostResponseBuilder(AppUrl, RelayState, responseGenerator);
            postResponse.Send(Context);
        }

        private Boolean ProfileValidate()
        {
            if (String.IsNullOrEmpty(m_ddlProfileLst.SelectedValue)) return false;

            return true;
        }

        #endregion
    }
}
