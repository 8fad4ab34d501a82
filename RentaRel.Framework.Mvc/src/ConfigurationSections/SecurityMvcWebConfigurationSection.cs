/*
 * Reads the SecurityConfig section from application configuration and exposes its attributes as
 * typed properties. The section is loaded once into the static Current field when the type is
 * first used, and other framework code reads flags such as EnableBusinessLimitsFilter from it.
 * List-valued attributes are parsed by StringArrayTypeConverter, and SessionCookieName falls back
 * to the ASP.NET session-state settings.
 */
using System.ComponentModel;
using System.Configuration;
using System.Web.Configuration;
using Microsoft.Owin.Security.Cookies;
using RentaRel.Framework.Mvc.Converters;

namespace RentaRel.Framework.Mvc.ConfigurationSections {
    public class SecurityMvcWebConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// GetSection returns null when the section is not declared, so Current is null then;
        /// DependencyConfigBase turns that case into a ConfigurationErrorsException.
        /// </summary>
        public static SecurityMvcWebConfigurationSection Current = (SecurityMvcWebConfigurationSection)ConfigurationManager.GetSection("SecurityConfig");
        public const string SectionName = "SecurityConfig";
        private string m_sessionCookieName;

        /// <summary>
        /// Entries may be separated by comma, semicolon or space, so a;b c gives three entries; a
        /// missing attribute yields an empty array.
        /// </summary>
        [TypeConverter(typeof(StringArrayTypeConverter))]
        [ConfigurationProperty("RedirectWhiteList", DefaultValue = new string[] { })]
        public string[] RedirectWhiteList {
            get {
                return (string[])this["RedirectWhiteList"];
            }
            set {
                this["RedirectWhiteList"] = value;
            }
        }

        /// <summary>
        /// Off by default; when on, both the MVC global filter list and the WCF dependency
        /// registrations add business-operation limiting.
        /// </summary>
        [TypeConverter(typeof(BooleanConverter))]
        [ConfigurationProperty("EnableBusinessLimitsFilter", DefaultValue = false)]
        public bool EnableBusinessLimitsFilter {
            get {
                return (bool)this["EnableBusinessLimitsFilter"];
            }
            set {
                this["EnableBusinessLimitsFilter"] = value;
            }
        }

        /// <summary>
        /// Parsed by BooleanConverter, so true or False are accepted in any letter case; absent
        /// means false.
        /// </summary>
        [TypeConverter(typeof(BooleanConverter))]
        [ConfigurationProperty("RunDiagnosticsMethods", DefaultValue = false)]
        public bool RunDiagnosticsMethods {
            get
            {
                return (bool)this["RunDiagnosticsMethods"];
            }
            set
            {
                this["RunDiagnosticsMethods"] = value;
            }
        }

        [ConfigurationProperty("ErrorLevel")]
        public ErrorLevel ErrorLevel {
            get {
                return (ErrorLevel)this["ErrorLevel"];
            }
            set {
                this["ErrorLevel"] = value;
            }
        }

        /// <summary>
        /// Uses the OWIN cookie CookieSecureOption enum, so the attribute text must name one of its
        /// members.
        /// </summary>
        [ConfigurationProperty("CookieSecureOption")]
        public CookieSecureOption CookieSecureOption {
            get {
                return (CookieSecureOption)this["CookieSecureOption"];
            }
            set {
                this["CookieSecureOption"] = value;
            }
        }

        /// <summary>
        /// Parsed the same way as RedirectWhiteList, giving an empty array when the attribute is
        /// absent.
        /// </summary>
        [TypeConverter(typeof(StringArrayTypeConverter))]
        [ConfigurationProperty("SecureCookies", DefaultValue = new string[] { })]
        public string[] SecureCookies {
            get {
                return (string[])this["SecureCookies"];
            }
            set {
                this["SecureCookies"] = value;
            }
        }

        /// <summary>
        /// Both query-string flags default to false when their attributes are absent.
        /// </summary>
        [TypeConverter(typeof(BooleanConverter))]
        [ConfigurationProperty("EncryptQueryString", DefaultValue = false)]
        public bool EncryptQueryString {
            get {
                return (bool)this["EncryptQueryString"];
            }
            set {
                this["EncryptQueryString"] = value;
            }
        }

        [TypeConverter(typeof(BooleanConverter))]
        [ConfigurationProperty("AllowUnencryptedQueryString", DefaultValue = false)]
        public bool AllowUnencryptedQueryString {
            get {
                return (bool)this["AllowUnencryptedQueryString"];
            }
            set {
                this["AllowUnencryptedQueryString"] = value;
            }
        }

        /// <summary>
        /// The three URL encryption values are raw strings read from configuration, with no
        /// conversion or checking here.
        /// </summary>
        [TypeConverter(typeof(StringConverter))]
        [ConfigurationProperty("UrlEncryptionHmacKey")]
        public string UrlEncryptionHmacKey {
            get {
                return (string)this["UrlEncryptionHmacKey"];
            }
            set {
                this["UrlEncryptionHmacKey"] = value;
            }
        }

        [TypeConverter(typeof(StringConverter))]
        [ConfigurationProperty("UrlEncrytpionKey")]
        public string UrlEncrytpionKey {
            get {
                return (string)this["UrlEncrytpionKey"];
            }
            set {
                this["UrlEncrytpionKey"] = value;
            }
        }

        [TypeConverter(typeof(StringConverter))]
        [ConfigurationProperty("UrlEncryptionInitializationVector")]
        public string UrlEncryptionInitializationVector {
            get {
                return (string)this["UrlEncryptionInitializationVector"];
            }
            set {
                this["UrlEncryptionInitializationVector"] = value;
            }
        }

        /// <summary>
        /// Cached per instance on first read; since GetSessionCookieName never returns null, the
        /// lookup runs only once.
        /// </summary>
        public string SessionCookieName {
            get {
                return m_sessionCookieName ?? (m_sessionCookieName = GetSessionCookieName());
            }
        }

        /// <summary>
        /// Falls back to the standard ASP.NET session cookie name when system.web/sessionState is
        /// absent, is not a SessionStateSection, or has a null CookieName.
        /// </summary>
        private static string GetSessionCookieName() {
            return (WebConfigurationManager.GetSection("system.web/sessionState") as SessionStateSection)?.CookieName 
                ?? "ASP.NET_SessionId";
        }
    }
}
