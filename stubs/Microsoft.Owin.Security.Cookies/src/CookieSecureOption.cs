// Stand-in for Katana's cookie authentication (package Microsoft.Owin.Security.Cookies, not
// served): when an authentication cookie is marked Secure.
namespace Microsoft.Owin.Security.Cookies {
  public enum CookieSecureOption {
    /// <summary>
    /// Secure when the request came over https.
    /// </summary>
    SameAsRequest,

    /// <summary>
    /// Never secure.
    /// </summary>
    Never,

    /// <summary>
    /// Always secure.
    /// </summary>
    Always
  }
}
