/*
 * Serves authentication settings for the Web element from the AuthenticationConfig section, which
 * is loaded once when the provider is constructed. Each property then reads the section's value on
 * every access.
 */
using RentaRel.BusinessPlatform.Authorization.Configuration;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;
using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.Web.Configuration
{
    /// <summary>
    /// One instance answers both the general and the Web-specific authentication configuration
    /// interfaces.
    /// </summary>
    [PlatformConfigMetadata(PlatformElementType.Web, typeof(IAuthenticationConfiguration), typeof(IAuthenticationWebConfiguration))]
    internal sealed class AuthenticationWebConfigurationProvider : IAuthenticationWebConfiguration
    {
        #region Stałe

        private const string AUTHENTICATION_SECTION = "AuthenticationConfig";

        #endregion

        #region IAuthenticationWebConfiguration

        public bool ShowSimpleLoginError
        {
            get
            {
                return m_authenticationConfigurationSection.ShowSimpleLoginError;
            }
        }
        /// <summary>
        /// Wyrażone wartością dni okres przed wygaśnięciem którego system ma informować użytkowników poprzez wyświetlanie stosownego wiadomości na stronie.
        /// </summary>
        public int InformUserExpirePassTime
        {
            get
            {
                return m_authenticationConfigurationSection.InformUserExpirePassTime;
            }
        }
        #endregion

        #region Pole
        /// <summary>
        /// Loaded by a field initializer, so a failure inside ConfigurationLoader surfaces when the
        /// provider is constructed, not on the first property read.
        /// </summary>
        private readonly AuthenticationWebConfigurationSection m_authenticationConfigurationSection = ConfigurationLoader.GetSection<AuthenticationWebConfigurationSection>(AUTHENTICATION_SECTION, true);
        public bool AllowEmptyPassword => m_authenticationConfigurationSection.AllowEmptyPassword;

        #endregion
    }
}
