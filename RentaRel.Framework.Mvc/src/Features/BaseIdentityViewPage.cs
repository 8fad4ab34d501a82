/*
 * Razor view base page that exposes identity and footer data to views. It wraps the page's User in
 * a BaseIdentityPrincipal, derives role summaries from it, and reads which footer parts to show
 * from the FooterConfig app setting. Each value is computed on first access and then cached for
 * the page instance.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web.Mvc;
using RentaRel.Framework.Authorization.Providers.Base;

namespace RentaRel.Framework.Mvc.Features
{
    public abstract class BaseIdentityViewPage<TModel> : System.Web.Mvc.WebViewPage<TModel>
    {
        private const int TOP_ROLE_COUNT = 5;
        private BaseIdentityPrincipal m_baseIdentityPrincipal;
        private string[] m_topRoles;
        private Int32? m_totalRoles;
        private FooterItem? m_footerConfig;

        public BaseIdentityPrincipal BaseIdentityPrincipal => m_baseIdentityPrincipal ?? (m_baseIdentityPrincipal = new BaseIdentityPrincipal( User ));
        public String[] TopRoles => m_topRoles ?? (m_topRoles = BaseIdentityPrincipal.FormattedRoles.Take(TOP_ROLE_COUNT).ToArray());
        /// <summary>
        /// Counts every entry in Roles, while TopRoles keeps at most TOP_ROLE_COUNT (5) of the
        /// formatted roles.
        /// </summary>
        public Int32 TotalRoles => m_totalRoles ?? (m_totalRoles = BaseIdentityPrincipal.Roles.Length).Value;
        public FooterItem FooterConfig => m_footerConfig ?? (m_footerConfig = GetFooterConfig()).Value;

        private FooterItem GetFooterConfig()
        {
            var configValue = ConfigurationManager.AppSettings["FooterConfig"];

            if (String.IsNullOrEmpty(configValue))
                return FooterItem.Default;

            FooterItem result;
            return Enum.TryParse(configValue, out result) ? result : FooterItem.Default;
        }

        [Flags]
        public enum FooterItem
        {
            None = 0,
            Copyright = 1 << 0,
            Version = 1 << 1,
            Environment = 1 << 2,
            User = 1 << 3,
            Roles = 1 << 4,
            Browser = 1 << 5,

            Short = Copyright | Version | Environment,
            Default = Short | User | Roles | Browser,
            All = Copyright | Version | Environment | User | Roles | Browser
        }
    }
}
