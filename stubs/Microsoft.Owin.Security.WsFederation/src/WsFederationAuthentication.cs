// Stand-in for Katana's WS-Federation sign-in (package Microsoft.Owin.Security.WsFederation, not
// restorable here): a passive middleware that sends a challenged request to the sign-in page of the
// federation service named by the metadata address (its passive endpoint /adfs/ls/, with the realm).
// Reading the service's answer (the signed token posted back) is not part of this stand-in: no
// federation service can be had here.
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.WsFederation;

namespace Microsoft.Owin.Security.WsFederation {
  public static class WsFederationAuthenticationDefaults {
    public const string AuthenticationType = "Federation";
  }

  /// <summary>
  /// Raised when the token of a sign-in has been validated; the ticket may be changed.
  /// </summary>
  public class SecurityTokenValidatedNotification {
    public SecurityTokenValidatedNotification(IOwinContext a_context, AuthenticationTicket a_ticket) {
      OwinContext = a_context;
      AuthenticationTicket = a_ticket;
    }

    public IOwinContext OwinContext { get; }
    public AuthenticationTicket AuthenticationTicket { get; set; }
  }

  public class WsFederationAuthenticationNotifications {
    public Func<SecurityTokenValidatedNotification, Task> SecurityTokenValidated { get; set; } = a_notification => Task.CompletedTask;
  }

  public class WsFederationAuthenticationOptions {
    public string AuthenticationType { get; set; } = WsFederationAuthenticationDefaults.AuthenticationType;
    public string MetadataAddress { get; set; }
    public string Wtrealm { get; set; }
    public bool UseTokenLifetime { get; set; } = true;
    public WsFederationAuthenticationNotifications Notifications { get; set; } = new WsFederationAuthenticationNotifications();
  }

  public class WsFederationAuthenticationMiddleware : OwinMiddleware {
    private readonly WsFederationAuthenticationOptions m_options;

    public WsFederationAuthenticationMiddleware(OwinMiddleware a_next, WsFederationAuthenticationOptions a_options) : base(a_next) {
      m_options = a_options;
    }

    public override Task Invoke(IOwinContext a_context) {
      a_context.Response.OnSendingHeaders(a_state => ApplyChallenge(a_context), null);
      return Next.Invoke(a_context);
    }

    private void ApplyChallenge(IOwinContext a_context) {
      var challenge = a_context.Authentication.AuthenticationResponseChallenge;
      if (a_context.Response.StatusCode != 401 || challenge == null || !challenge.AuthenticationTypes.Contains(m_options.AuthenticationType, StringComparer.Ordinal))
        return;
      var service = new Uri(m_options.MetadataAddress);
      var returnUrl = challenge.Properties?.RedirectUri ?? a_context.Request.Uri.ToString();
      a_context.Response.Redirect(new Uri(service, "/adfs/ls/") + "?wa=wsignin1.0&wtrealm=" + Uri.EscapeDataString(m_options.Wtrealm ?? string.Empty)
                                  + "&wctx=" + Uri.EscapeDataString(returnUrl));
    }
  }
}

namespace Owin {
  public static class WsFederationAuthenticationExtensions {
    public static IAppBuilder UseWsFederationAuthentication(this IAppBuilder a_app, WsFederationAuthenticationOptions a_options) =>
      a_app.Use(typeof(WsFederationAuthenticationMiddleware), a_options);
  }
}
