// Resource class for AuthorizationProviders_VIPMembershipProvider.resx (embedded as RentaRel.Identity.Provider.WebUI.MAIS.Providers.Lang.AuthorizationProviders_VIPMembershipProvider.resources).
namespace RentaRel.Identity.Provider.WebUI.MAIS.Providers.Lang
{
    internal class AuthorizationProviders_VIPMembershipProvider
    {
        private static global::System.Resources.ResourceManager s_resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            s_resourceMan ??= new global::System.Resources.ResourceManager("RentaRel.Identity.Provider.WebUI.MAIS.Providers.Lang.AuthorizationProviders_VIPMembershipProvider", typeof(AuthorizationProviders_VIPMembershipProvider).Assembly);

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string AuthenticationSuccess => ResourceManager.GetString("AuthenticationSuccess", Culture);

        internal static string InvalidLoginOrPassword => ResourceManager.GetString("InvalidLoginOrPassword", Culture);

        internal static string InternalError => ResourceManager.GetString("InternalError", Culture);

        internal static string InactiveAccount => ResourceManager.GetString("InactiveAccount", Culture);

        internal static string AccessToApplicationDenied => ResourceManager.GetString("AccessToApplicationDenied", Culture);

        internal static string InactiveProfile => ResourceManager.GetString("InactiveProfile", Culture);

        internal static string LoginAttemptLimitReached => ResourceManager.GetString("LoginAttemptLimitReached", Culture);

        internal static string PasswordExpired => ResourceManager.GetString("PasswordExpired", Culture);
    }
}
