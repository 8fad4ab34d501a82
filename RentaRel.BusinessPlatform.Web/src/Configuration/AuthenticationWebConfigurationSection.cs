using System.Configuration;
using RentaRel.BusinessPlatform.Core;

namespace RentaRel.BusinessPlatform.Web.Configuration
{
    /// <summary>
    /// Sekcja zawierająca konfigurację modułu autentykacji
    /// </summary>
    internal sealed class AuthenticationWebConfigurationSection : ConfigurationSection
    {
        #region Stałe
        /// <summary>
        /// These names are the attribute names in the AuthenticationConfig section; renaming them
        /// breaks existing config files.
        /// </summary>
        private const string SHOW_SIMPLE_LOGIN_ERROR = "ShowSimpleLoginError";
        private const string INFORM_USER_EXPIRE_PASS_TIME = "InformUserExpirePassTime";
        private const string ALLOW_EMPTY_PASSWORD = "AllowEmptyPassword";

        #endregion

        #region Pola

        /// <summary>
        /// Określa czy mają być wyświetlane proste komunikaty błędów przy loginowaniu w systemie
        /// </summary>
        [ConfigurationProperty(SHOW_SIMPLE_LOGIN_ERROR)]
        public bool ShowSimpleLoginError
        {
            get
            {
                return (bool)this[SHOW_SIMPLE_LOGIN_ERROR];
            }
            set
            {
                this[SHOW_SIMPLE_LOGIN_ERROR] = value;
            }
        }

        /// <summary>
        /// Wyrażone wartością dni okres przed wygaśnięciem którego system ma informować użytkowników poprzez wyświetlanie stosownego wiadomości na stronie.
        /// </summary>
        [ConfigurationProperty(INFORM_USER_EXPIRE_PASS_TIME)]
        public int InformUserExpirePassTime
        {
            get
            {
                // No default is declared on the attribute, so when it is absent the value is the
                // int default of 0.
                return (int)this[INFORM_USER_EXPIRE_PASS_TIME];
            }
            set
            {
                this[INFORM_USER_EXPIRE_PASS_TIME] = value;
            }
        }

        /// <summary>
        /// Określa czy logowanie powinno pozwalać na wprowadzenie pustego hasła logowania.
        /// </summary>
        [ConfigurationProperty(ALLOW_EMPTY_PASSWORD)]
        public bool AllowEmptyPassword
        {
            get
            {
                // No default is declared, so an absent attribute reads as false and empty
                // passwords stay disallowed.
                return (bool)this[ALLOW_EMPTY_PASSWORD];
            }
            set
            {
                this[ALLOW_EMPTY_PASSWORD] = value;
            }
        }
        #endregion
    }
}
