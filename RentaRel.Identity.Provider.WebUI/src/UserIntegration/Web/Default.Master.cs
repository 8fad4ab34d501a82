/*
 * Site master page that makes sure a user is logged on, turns off response caching, and builds the
 * header data and navigation menu from the current user. OnInit logs on again when a new session
 * arrives that still carries the session cookie. Then, if the current user is a UserInfo, OnInit
 * fills the header properties and the role-filtered menu. Page_Load runs later and logs on if
 * there is still no user. m_UserRoles is set in InitControl and read by both UserRoles and the
 * menu filter, so InitControl must run before PopulateMenuItems.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Framework.Web;
using RentaRel.Framework.Web.Utility;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Impl;
using static RentaRel.Identity.Provider.WebControls.Impl.Cache;
using RentaRel.Identity.Provider.WebControls.Impl.Generators.Web;
using RentaRel.Identity.Provider.WebControls.Utility;
using RentaRel.Identity.Provider.WebUI.Components;
using Resources = RentaRel.Identity.Provider.WebUI.Resources;

namespace UserIntegration.Web
{
    /// <summary>
    /// Site master page
    /// </summary>
    public partial class Default : MasterPage
    {
        #region Variables
        /// <summary>
        /// Stays null until InitControl assigns the user's roles; until then UserRoles returns an
        /// empty string.
        /// </summary>
        private IEnumerable<string> m_UserRoles;
        #endregion

        #region Properties
        protected System.String VersionNumber { get; private set; }
        #region  fields
        protected System.String UserLogin { get; private set; }
        protected System.String UserFullName { get; private set; }
        protected System.String UserLoginDate { get; private set; }
        protected System.String UserRoles 
        { 
            get
            {
                if (m_UserRoles == null)
                    return string.Empty;
                // Example: roles Admin and Editor give "Admin, Editor".
                return string.Join(", ", m_UserRoles.ToArray());
            }
        }
        #endregion
        #endregion

        #region Events
        #region Page
        protected void Page_Load(object sender, EventArgs e)
        {
            // OnInit builds the header and menu only when a user exists; here a missing user leads
            // to a logon.
            if (AuthorizationProviderFactory.CurrentUser == null)
                AuthorizationProviderFactory.PerformLogOn();

            // Server caching, client caching and storage are all turned off, and an expiry date in
            // the past makes any kept copy stale at once.
            Response.Cache.SetNoServerCaching();
            Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);
            Response.Cache.SetNoStore();
            Response.Cache.SetExpires(new DateTime(1900, 1, 1, 0, 0, 0, 0));

            // The message container is added only when the user-message component is present.
            if (m_comUserMessage != null)
            {
                var umContainer = new UMContainer();
                m_comUserMessage.Controls.Add(umContainer);
            } 
        }

        protected override void OnInit(EventArgs e)
        {
            // A new session while the request still sends the session cookie means the earlier
            // server session is gone, so the logon runs before CurrentUser is read below. The
            // cookie check is a plain substring search of the whole Cookie header.
            if (Context.Session != null)
                if (Session.IsNewSession)
                {
                    var cookie = Request.Headers["Cookie"];
                    if ((cookie != null) &&
                        (cookie.IndexOf(SessionHelper.SessionCookieName) >= 0))
                    {
                        AuthorizationProviderFactory.PerformLogOn();
                    }
                }

            var a_userInfo = AuthorizationProviderFactory.CurrentUser as UserInfo;
            if (a_userInfo != null)
            {
                this.InitControl(a_userInfo);
                this.PopulateMenuItems();
            }
            base.OnInit(e);

            Web2Utility.RegisterCSS(this, "Css/custom.css");
        }
        #endregion
        #endregion

        #region Public methods
        public void InitControl(UserInfo a_userInfo)
        {
            // The version shown is the product version from the file metadata of the executing
            // assembly.
            var fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            VersionNumber = fileVersionInfo.ProductVersion;

            UserLogin = a_userInfo.AccountInfo?.Name;
            // First name and surname are joined by one space; an empty string is used when account
            // or user-account data is missing.
            this.UserFullName = a_userInfo.AccountInfo != null && a_userInfo.AccountInfo.UserAccount != null ?
                string.Format("{0} {1}", a_userInfo.AccountInfo.UserAccount.FirstName,
                                a_userInfo.AccountInfo.UserAccount.Surname) : "";
            // The date shown is the short date of the UserInfo creation time.
            UserLoginDate = a_userInfo.CreationTime.ToShortDateString();
            m_UserRoles = a_userInfo.Roles;
        }
        #endregion

        #region Private methods
        private void PopulateMenuItems()
        {
                // Groups are walked in the order of the dictionary's values. Within each group,
                // only items whose roles match the user's roles are mapped and added.
                var menu = MenuItems.GetAllMenuItems();
                foreach (Collection<WebMenuItem> orderItems in menu.Values)
                {
                    foreach (var menuItem in
                        from item in orderItems
                        where MenuItemsMapper.IsInRole(item.Roles, m_UserRoles)
                        select item)
                    {
                        _mWmWebMenu.Items.Add(MenuItemsMapper.MapToWebMenuControlItem(menuItem, m_UserRoles));
                    }
                }

            // The change-profile and logout entries come after the role-filtered items and are
            // added for every user, with no role check.
            _mWmWebMenu.Items.Add(new WebMenuControlItem
            {
                Text = Resources.UserIntegrationWeb.ChangeProfile,
                Tooltip = Resources.UserIntegrationWeb.ChangeProfileTip,
                Url = "VIP.ChangeUnit"
            });
            _mWmWebMenu.Items.Add(new WebMenuControlItem
            {
                Text = Resources.UserIntegrationWeb.Logout,
                Tooltip = Resources.UserIntegrationWeb.LogoutTip,
                Url = "~/SignOut.aspx"
            });
        }
        #endregion
    }
}
