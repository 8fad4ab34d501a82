/*
 * Collects string constants used as keys and names, grouped in sealed classes whose private
 * constructors block instantiation, so callers only reference them as Genaral.X or RedirectMode.X.
 * EMPTY_TOKEN_KEY and EMPTY_TOKEN_VALUE hold the same text.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web.Consts
{
    public sealed class Genaral
    {
        public const string USER_INFO = "USER_INFO";
        public const string EMPTY_TOKEN_VALUE = "EMPTY";
        public const string EMPTY_TOKEN_KEY = "EMPTY";
        public const string RELAY_STATE = "RelayState";
        public const string SAML_RESPONSE = "SAMLResponse";
        public const string SAML_REQUEST = "SAMLRequest";
        public const string REDIRECT_HTML_HEAD_TITLE = "Trwa łączenie ...";
        public const string ERROR_CONTENT = "ErrorContent";
        public const string TOKEN_CONTENT = "TokenContent";
        public const string IDENTITY_URL = "IdentityUrl";
        
        private Genaral() { }
    }

    /// <summary>
    /// Pairs the lookup name KEY with two value constants; a class of the same name in
    /// Consts.LogOff holds different values, so importing both namespaces needs qualification.
    /// </summary>
    public sealed class RedirectMode
    {
        public const string KEY = "REDIRECT_MODE";
        public const string CHANGE_PASSWORD = "CHANGE_PASSWORD";
        public const string CHANGE_UNIT = "CHANGE_UNIT";

        private RedirectMode() { }
    }
}
