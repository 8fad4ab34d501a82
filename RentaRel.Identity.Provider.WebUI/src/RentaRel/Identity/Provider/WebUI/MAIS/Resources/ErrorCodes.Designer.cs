// Resource class for ErrorCodes.resx (embedded as RentaRel.Identity.Provider.WebUI.MAIS.Resources.ErrorCodes.resources).
namespace RentaRel.Identity.Provider.WebUI.MAIS.Resources
{
    internal class ErrorCodes
    {
        private static global::System.Resources.ResourceManager s_resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            s_resourceMan ??= new global::System.Resources.ResourceManager("RentaRel.Identity.Provider.WebUI.MAIS.Resources.ErrorCodes", typeof(ErrorCodes).Assembly);

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string SAMLRequestTokenIsNull => ResourceManager.GetString("SAMLRequestTokenIsNull", Culture);

        internal static string SAMLRequestTokenHasWrongFormat => ResourceManager.GetString("SAMLRequestTokenHasWrongFormat", Culture);

        internal static string SAMLRequestTokenHasInvalidAddress => ResourceManager.GetString("SAMLRequestTokenHasInvalidAddress", Culture);

        internal static string UnhandledError => ResourceManager.GetString("UnhandledError", Culture);
    }
}
