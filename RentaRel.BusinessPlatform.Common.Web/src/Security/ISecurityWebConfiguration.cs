using Microsoft.Owin.Security.Cookies;

using RentaRel.Framework.Composition.Configuration;
using RentaRel.Framework.Mvc.ConfigurationSections;
using RentaRel.Framework.Mvc.Security;

namespace RentaRel.BusinessPlatform.Common.Web.Security
{
    /// <summary>
    /// Security settings for the web layer, read from application configuration.
    /// </summary>
    public interface ISecurityWebConfiguration : IApplicationConfiguration
    {
        /// <summary>
        /// Redirect targets allowed as destinations.
        /// </summary>
        string[] RedirectWhiteList { get; }

        /// <summary>
        /// Secure-flag policy for the OWIN authentication cookie.
        /// </summary>
        CookieSecureOption CookieSecureOption { get; }

        bool EnableBusinessLimitsFilter { get; }

        bool RunDiagnosticsMethods { get; }

        ErrorLevel ErrorLevel { get; }

        /// <summary>
        /// ContextDependent means the session is abandoned only in some contexts.
        /// </summary>
        ContextBoolean SessionAbandonAfterException { get; }

        ContextBoolean SessionAbandonAfterAccessViolation { get; }

        /// <summary>
        /// When true, the session identifier is replaced to block session fixation.
        /// </summary>
        bool SessionFixationPrevention { get; }

        /// <summary>
        /// Determines whether rights of user should be checked for given page.
        /// </summary>
        ContextBoolean VerifyPageRights { get; }

        /// <summary>
        /// Configuration to decide whether input source should be encrypted.
        /// </summary>
        bool EncryptQueryString { get; }

        /// <summary>
        /// Key used to encrypt input URL and QueryString.
        /// </summary>
        string UrlEncrytpionKey { get; }

        /// <summary>
        /// Key used to generate HMAC to further assure that encrypted QueryString is not altered by attacker
        /// </summary>
        string UrlEncryptionHmacKey { get; }

        /// <summary>
        /// Initialization vector used to encrypt URL info
        /// </summary>
        string UrlEncryptionInitializationVector { get; }

        /// <summary>
        /// Allow legacy non-encoded information to cross the URL gate.
        /// </summary>
        bool AllowUnencryptedQueryString { get; }

        /// <summary>
        /// Whether content under this key must be encoded when a control renders it.
        /// </summary>
        bool ControlEncodeContent(string a_key);

        /// <summary>
        /// Same check, keyed by type T.
        /// </summary>
        bool ControlEncodeContent<T>();

        /// <summary>
        /// Name of the session cookie.
        /// </summary>
        string SessionCookieName { get; }
    }
}
