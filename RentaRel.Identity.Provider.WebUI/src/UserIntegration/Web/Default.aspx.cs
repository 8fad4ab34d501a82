/*
 * Home page that shows details of the logged-on user: login name, full name, last successful and
 * failed login dates, roles and password expiry. Page_Load requires an authenticated principal and
 * passes the current UserInfo to InitPage. InitPage fills string properties and uses a single
 * space for any missing value. SetExpirationStyle then picks the CSS class that marks a password
 * close to expiry. The Resources_ properties give localized labels.
 */
using System;
using System.Linq;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Framework.Environment;
using RentaRel.Framework.UserMessages;
using RentaRel.Framework.Web;
using RentaRel.Framework.Web.Utility;
using RentaRel.Framework.Web.Core.WebControls;
using System.Security.Permissions;
using Resources = RentaRel.Identity.Provider.WebUI.Resources;

namespace UserIntegration.Web
{
    [CSSFile("/Css/WebBlue/Layout/Layout.css")]
	public partial class _Default : BasePage
	{
        #region Properties
        #region Resources
        /// <summary>
        /// Each Resources_ property reads its string from the UserIntegrationWeb resources on every
        /// access.
        /// </summary>
        public string Resources_Welcome
        {
            get
            {
                return Resources.UserIntegrationWeb.Welcome;
            }
        }

        public string Resources_Loged
        {
            get
            {
                return Resources.UserIntegrationWeb.Loged;
            }
        }

        public string Resources_Login
        {
            get
            {
                return Resources.UserIntegrationWeb.Login;
            }
        }

        public string Resources_Roles
        {
            get
            {
                return Resources.UserIntegrationWeb.Roles;
            }
        }

        public string Resources_LoginDate
        {
            get
            {
                return Resources.UserIntegrationWeb.LoginDate;
            }
        }

        public string Resources_BadLoginDate
        {
            get
            {
                return Resources.UserIntegrationWeb.BadLoginDate;
            }
        }

        public string Resources_PasswordExpirationDate
        {
            get
            {
                return Resources.UserIntegrationWeb.PasswordExpirationDate;
            }
        }
        #endregion

        protected System.String UserLogin { get; private set; }

        protected System.String UserFullName { get; private set; }

        protected System.String UserLoginDate { get; private set; }
        
        protected System.String LastFailureLoginDate { get; private set; }

        protected System.String UserRoles { get; private set; }

        protected System.String UserPasswordExpirationDate { get; private set; }

        /// <summary>
        /// Holds either CSS_Text or CSS_TextReq, as chosen by SetExpirationStyle.
        /// </summary>
        protected System.String CssStyleUserPasswordExpirationDate { get; private set; }
        #endregion

        #region Events
        #region Page
        /// <summary>
        /// The demand throws a security exception for an unauthenticated principal before the body
        /// runs. An authenticated user who is not a UserInfo leaves every property null.
        /// </summary>
        [PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Authenticated = true)]
        protected void Page_Load(object sender, EventArgs e)
        {
            var a_userInfo = AuthorizationProviderFactory.CurrentUser as UserInfo;
            if (a_userInfo != null)
                this.InitPage(a_userInfo);
        }
        #endregion
        #endregion

        #region Public methods

        public void InitPage(UserInfo a_userInfo)
        {
            UserLogin = a_userInfo.AccountInfo?.Name;
            // Unlike the master page, missing account data gives a single space here, not an empty
            // string.
            this.UserFullName = a_userInfo.AccountInfo != null && a_userInfo.AccountInfo.UserAccount != null ?
                string.Format("{0} {1}", a_userInfo.AccountInfo.UserAccount.FirstName,
                                a_userInfo.AccountInfo.UserAccount.Surname) : " ";

            // Each date is checked along the whole AccountInfo and UserAccount chain, so any
            // missing link gives the space placeholder.
            UserLoginDate = (a_userInfo.AccountInfo != null && a_userInfo.AccountInfo.UserAccount != null && a_userInfo.AccountInfo.UserAccount.LastSuccessLoggingDate != null) ?
                a_userInfo.AccountInfo.UserAccount.LastSuccessLoggingDate.ToString() : " ";

            LastFailureLoginDate = (a_userInfo.AccountInfo != null && a_userInfo.AccountInfo.UserAccount != null && a_userInfo.AccountInfo.UserAccount.LastFailureLoggingDate != null) ?
                a_userInfo.AccountInfo.UserAccount.LastFailureLoggingDate.ToString() : " ";

            // Roles are joined with a bare comma: Admin and Editor give "Admin,Editor", unlike the
            // master page, which adds a space after the comma.
            UserRoles = a_userInfo.Roles != null ? string.Join(",", a_userInfo.Roles.ToArray()) : " ";

            UserPasswordExpirationDate = (a_userInfo.AccountInfo != null && a_userInfo.AccountInfo.UserAccount != null && a_userInfo.AccountInfo.UserAccount.PasswordExpirationDate != null) ?
                a_userInfo.AccountInfo.UserAccount.PasswordExpirationDate.ToString() : " ";

            SetExpirationStyle(a_userInfo);
        }

        /// <summary>
        /// CSS_Text is the default and stays in place when account data or the expiration date is
        /// missing.
        /// </summary>
        private void SetExpirationStyle(UserInfo a_userInfo)
        {
            CssStyleUserPasswordExpirationDate = "CSS_Text";

            if (a_userInfo.AccountInfo != null && a_userInfo.AccountInfo.UserAccount != null)
            {
                // The threshold includes 3 days and every past date. An expiry 2.5 days after
                // DateTimeApp.Now gives 2.5 and switches to CSS_TextReq, and so does a date
                // already passed, whose difference is negative.
                if (a_userInfo.AccountInfo.UserAccount.PasswordExpirationDate != null)
                {
                    //If expiration date is less than 3 days style is changed
                    if ((((DateTime)a_userInfo.AccountInfo.UserAccount.PasswordExpirationDate) - DateTimeApp.Now).TotalDays <= 3)
                        CssStyleUserPasswordExpirationDate = "CSS_TextReq";
                }
            }
        }
        #endregion

        #region BasePage functions
        #region Page events
        protected override void OnPreRender(EventArgs e)
        {
            RentaRel.Framework.Web.Utility.ControlUtility.RegisterCss(this);

            base.OnPreRender(e);
        }
        #endregion
        #endregion
    }
}
