/*
 * Implements log-on, log-off and change-password as browser redirects to addresses read from the
 * APRedirects configuration section, and reads the current user from session state. The
 * constructor loads the three URLs once. Each action method then only redirects the current HTTP
 * response, so it needs a live HttpContext and a configured section.
 */
using System.Configuration;
using System.Security.Policy;
using System.Security.Principal;
using System.Web;
using RentaRel.Framework.AuthorizationProviders.Impl.Web.Configuration;

namespace RentaRel.Framework.AuthorizationProviders.Impl.Web
{
    public class SimpleAuthorizationProviderWeb : IAuthorizationProviderExtend, IAuthorizationProvider
    {
        /// <summary>
        /// The section name the constructor passes to ConfigurationManager.GetSection, expecting a
        /// RedirectAuthorizationProviderConfigurationSection.
        /// </summary>
        public const string SECTION_NAME = "APRedirects";
        
        #region Public propeties

        public Url LogOnApplicationUrl
        {
            get;
            set;
        }

        public Url LogOffApplicationUrl
        {
            get;
            set;
        }

        public Url ChangePasswordApplicationUrl
        {
            get;
            set;
        }

        public bool AllowEmptyPassword
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// W konstruktorze odczytywana jest konfiguracja z pliku App.config dla systemu i zostaje ustawiona odpowiednia strona docelowa
        /// </summary>
        public SimpleAuthorizationProviderWeb()
        {
            RedirectAuthorizationProviderConfigurationSection config = ConfigurationManager.GetSection(SECTION_NAME) as RedirectAuthorizationProviderConfigurationSection;

            // When the section is absent or of another type, all three URL properties stay null,
            // and the redirecting action methods dereference them.
            if (config != null)
            {
                // Each element's url attribute is wrapped in System.Security.Policy.Url. The Value
                // of that Url is what the action methods later pass to Response.Redirect.
                LogOnApplicationUrl = new Url(config.LogOnApplicationUrlItem.ApplicationAddress);
                LogOffApplicationUrl = new Url(config.LogOffApplicationUrlItem.ApplicationAddress);
                ChangePasswordApplicationUrl = new Url(config.ChangePasswordApplicationUrlItem.ApplicationAddress);
            }
        }

        #region IAuthorizationProvider members

        /// <summary>
        /// W przypadku dostarczania przez providera komunikatu logowania na ekran logowania wyświetlany jest prosty komunikat
        /// </summary>
        public bool ShowSimpleLogOnMessage
        {
            get;
            set;
        }

        /// <summary>
        /// Wykonywanie akcji logowania poprzez przekierowanie 
        /// </summary>
        public bool LogOnAction()
        {
            HttpContext.Current.Response.Redirect(LogOnApplicationUrl.Value);

            return true;
        }

        /// <summary>
        /// The user-name overload performs no action and always returns false.
        /// </summary>
        public bool LogOnAction(string a_userName)
        {
            return false;
        }


        /// <summary>
        /// Wykonywanie akcji wylogowania poprzez przekierowanie
        /// </summary>
        public void LogOffAction()
        {
            HttpContext.Current.Response.Redirect(LogOffApplicationUrl.Value);
        }

        /// <summary>
        /// Wykonywanie akcji zmiany hasła poprzez przekierowanie
        /// </summary>
        public bool ChangePasswordAction(string a_userName)
        {
            HttpContext.Current.Response.Redirect(ChangePasswordApplicationUrl.Value);

            return true;
        }

        /// <summary>
        /// Dane zalogowanego uzytkownika System.Security.Principal.GenericPrincipal
        /// </summary>
        public IPrincipal CurrentUser
        {
            // Returns null when the request has no session state, or when the USER_INFO session
            // entry is missing or is not an IPrincipal.
            get
            {
                if (HttpContext.Current.Session == null)
                    return null;

                return HttpContext.Current.Session["USER_INFO"] as IPrincipal;
            }
        }

        public IUserCredentials CurrentCredentials
        {
            get
            {
                // This provider never supplies credentials.
                return null;
            }
        }

        #endregion
        
    }
}
