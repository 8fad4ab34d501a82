/*
 * Exposes the SecurityConfig section to the Web element as ISecurityWebConfiguration, mostly by
 * forwarding each property to the loaded section on every read. Both the section and the session
 * cookie name are resolved by member initializers, in declaration order, when the provider is
 * constructed. A missing section or an unsuitable session state configuration therefore stops
 * construction.
 */
using System.Configuration;
using System.Web.Configuration;
using RentaRel.BusinessPlatform.Common.Web.Security;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;
using RentaRel.Framework.Composition.Configuration;
using Lang = RentaRel.BusinessPlatform.Web.Resources.Lang;

namespace RentaRel.BusinessPlatform.Web.Configuration
{
    [PlatformConfigMetadata(PlatformElementType.Web, typeof(ISecurityWebConfiguration))]
    internal sealed class SecurityWebConfigurationProvider : ISecurityWebConfiguration
    {
        #region Stałe

        private const string SECURITY_SECTION = "SecurityConfig";

        #endregion

        #region ISecurityWebConfiguration

        /// <summary>
        /// Collapses the section's level to two values: Diagnostic becomes Detailed, and every
        /// other level becomes Release.
        /// </summary>
        public ErrorLevel ErrorLevel => m_securitySection.ErrorLevel == RentaRel.Framework.Mvc.ConfigurationSections.ErrorLevel.Diagnostic ? ErrorLevel.Detailed : ErrorLevel.Release;
        public ContextBoolean SessionAbandonAfterException => m_securitySection.SessionAbandonAfterException;
        public ContextBoolean SessionAbandonAfterAccessViolation => m_securitySection.SessionAbandonAfterAccessViolation;
        public bool SessionFixationPrevention => m_securitySection.SessionFixationPrevention;
        public ContextBoolean VerifyPageRights => m_securitySection.VerifyPageRights;
        public bool EncryptQueryString => m_securitySection.EncryptQueryString;
        public string UrlEncrytpionKey => m_securitySection.UrlEncrytpionKey;
        public string UrlEncryptionHmacKey => m_securitySection.UrlEncryptionHmacKey;
        public string UrlEncryptionInitializationVector => m_securitySection.UrlEncryptionInitializationVector;
        public bool AllowUnencryptedQueryString => m_securitySection.AllowUnencryptedQueryString;
        /// <summary>
        /// A control with no ControlSecurity entry gets true, so content encoding is on unless
        /// configuration turns it off for that key.
        /// </summary>
        public bool ControlEncodeContent(string a_key)
        {
            if (m_securitySection.ControlSecurity[a_key] == default(ControlSecurityElement))
            {
                return true;
            }
            else
            {
                return m_securitySection.ControlSecurity[a_key].ContentEncoding;
            }
        }
        /// <summary>
        /// Looks the entry up by the type's FullName, so a control class Ctl in namespace Ns is
        /// found under "Ns.Ctl"; as with the string overload, an absent entry means the content is
        /// encoded.
        /// </summary>
        public bool ControlEncodeContent<T>()
        {
            if (m_securitySection.ControlSecurity[typeof(T).FullName] == default(ControlSecurityElement))
            {
                return true;
            }
            else
            {
                return m_securitySection.ControlSecurity[typeof(T).FullName].ContentEncoding;
            }
        }
        public string[] RedirectWhiteList => m_securitySection.RedirectWhiteList;
        public Microsoft.Owin.Security.Cookies.CookieSecureOption CookieSecureOption => m_securitySection.CookieSecureOption;

        public bool EnableBusinessLimitsFilter => m_securitySection.EnableBusinessLimitsFilter;

        public bool RunDiagnosticsMethods => m_securitySection.RunDiagnosticsMethods;

        /// <summary>
        /// Rejects a missing sessionState section and the cookieless UseUri mode with
        /// ConfigurationErrorsException; other cookie modes pass, and the configured cookie name is
        /// returned.
        /// </summary>
        private static string GetSessionCookieName()
        {
            var sessionState = System.Configuration.ConfigurationManager.GetSection("system.web/sessionState") as SessionStateSection;

            if (sessionState == null || sessionState.Cookieless == System.Web.HttpCookieMode.UseUri)
            {
                throw new ConfigurationErrorsException(Lang.Web.BrakWymaganychUstawienStanuSesjiVbpWymagaSesjiOpartejNaCookies);
            }

            return sessionState?.CookieName;
        }

        private readonly SecurityWebConfigurationSection m_securitySection = ConfigurationLoader.GetSection<SecurityWebConfigurationSection>(SECURITY_SECTION, true);
        /// <summary>
        /// Computed once at construction, so later edits to sessionState are not seen by this
        /// provider.
        /// </summary>
        public string SessionCookieName { get; } = GetSessionCookieName();
        #endregion
    }
}
