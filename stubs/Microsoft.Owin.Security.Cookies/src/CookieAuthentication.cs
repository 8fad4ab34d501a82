// Stand-in for Katana's cookie authentication (package Microsoft.Owin.Security.Cookies, not served;
// with the pieces of Microsoft.Owin.Security it needs): a middleware that restores the signed-in
// identity from a protected cookie on every request and writes or deletes that cookie when the
// application signs a user in or out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web;
using System.Web.Security;
using Microsoft.Owin;
using Microsoft.Owin.Infrastructure;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;

namespace Microsoft.Owin.Security {
  /// <summary>
  /// Whether a middleware authenticates every request (Active) or only when asked (Passive).
  /// </summary>
  public enum AuthenticationMode {
    Active,
    Passive
  }

  /// <summary>
  /// An identity with the properties of its sign-in.
  /// </summary>
  public class AuthenticationTicket {
    public AuthenticationTicket(ClaimsIdentity a_identity, AuthenticationProperties a_properties) {
      Identity = a_identity;
      Properties = a_properties ?? new AuthenticationProperties();
    }

    public ClaimsIdentity Identity { get; }
    public AuthenticationProperties Properties { get; }
  }
}

namespace Microsoft.Owin.Security.Cookies {
  public class CookieAuthenticationOptions {
    public string AuthenticationType { get; set; } = "Cookies";
    public AuthenticationMode AuthenticationMode { get; set; } = AuthenticationMode.Active;
    public PathString LoginPath { get; set; }
    /// <summary>
    /// LogoutPath is kept but never read in this stub; Katana redirects to the return URL after a
    /// sign-out on that path.
    /// </summary>
    public PathString LogoutPath { get; set; }
    public string ReturnUrlParameter { get; set; } = "ReturnUrl";
    public string CookieName { get; set; }
    public string CookieDomain { get; set; }
    public string CookiePath { get; set; } = "/";
    public bool CookieHttpOnly { get; set; } = true;
    public SameSiteMode? CookieSameSite { get; set; }
    public CookieSecureOption CookieSecure { get; set; } = CookieSecureOption.SameAsRequest;
    public ICookieManager CookieManager { get; set; } = new ChunkingCookieManager();
    public bool SlidingExpiration { get; set; } = true;
    public TimeSpan ExpireTimeSpan { get; set; } = TimeSpan.FromDays(14);
    public CookieAuthenticationProvider Provider { get; set; } = new CookieAuthenticationProvider();
  }

  public class CookieAuthenticationProvider {
    public Action<CookieResponseSignInContext> OnResponseSignIn { get; set; } = a_context => { };
    public Func<CookieValidateIdentityContext, Task> OnValidateIdentity { get; set; } = a_context => Task.CompletedTask;
    /// <summary>
    /// The default here always redirects; Katana's default instead answers requests sent with
    /// X-Requested-With: XMLHttpRequest with the 401 and an X-Responded-JSON header.
    /// </summary>
    public Action<CookieApplyRedirectContext> OnApplyRedirect { get; set; } = a_context => a_context.Response.Redirect(a_context.RedirectUri);

    public virtual void ResponseSignIn(CookieResponseSignInContext a_context) => OnResponseSignIn(a_context);
    public virtual Task ValidateIdentity(CookieValidateIdentityContext a_context) => OnValidateIdentity(a_context);
    public virtual void ApplyRedirect(CookieApplyRedirectContext a_context) => OnApplyRedirect(a_context);
  }

  public abstract class CookieContextBase {
    protected CookieContextBase(IOwinContext a_context, CookieAuthenticationOptions a_options) {
      OwinContext = a_context;
      Options = a_options;
    }

    public IOwinContext OwinContext { get; }
    public CookieAuthenticationOptions Options { get; }
    public IOwinRequest Request => OwinContext.Request;
    public IOwinResponse Response => OwinContext.Response;
  }

  public class CookieResponseSignInContext : CookieContextBase {
    public CookieResponseSignInContext(IOwinContext a_context, CookieAuthenticationOptions a_options, ClaimsIdentity a_identity, AuthenticationProperties a_properties)
      : base(a_context, a_options) {
      Identity = a_identity;
      Properties = a_properties;
    }

    public ClaimsIdentity Identity { get; set; }
    public AuthenticationProperties Properties { get; set; }
  }

  public class CookieValidateIdentityContext : CookieContextBase {
    public CookieValidateIdentityContext(IOwinContext a_context, AuthenticationTicket a_ticket, CookieAuthenticationOptions a_options)
      : base(a_context, a_options) {
      Identity = a_ticket.Identity;
      Properties = a_ticket.Properties;
    }

    public ClaimsIdentity Identity { get; private set; }
    public AuthenticationProperties Properties { get; private set; }

    public void ReplaceIdentity(ClaimsIdentity a_identity) => Identity = a_identity;
    public void RejectIdentity() => Identity = null;
  }

  public class CookieApplyRedirectContext : CookieContextBase {
    public CookieApplyRedirectContext(IOwinContext a_context, CookieAuthenticationOptions a_options, string a_redirectUri)
      : base(a_context, a_options) {
      RedirectUri = a_redirectUri;
    }

    public string RedirectUri { get; set; }
  }

  /// <summary>
  /// Authenticates requests from the cookie and applies the sign-in and sign-out of the response.
  /// </summary>
  public class CookieAuthenticationMiddleware : OwinMiddleware {
    /// <summary>
    /// The purpose is one fixed string for every authentication type, and the ticket format is this
    /// stub's own, so cookies written by Katana's middleware are not read here, nor the reverse.
    /// Katana's middleware protects tickets with its type name, the authentication type and "v1" as
    /// purposes.
    /// </summary>
    private const string PURPOSE = "Microsoft.Owin.Security.Cookies";
    private readonly CookieAuthenticationOptions m_options;

    public CookieAuthenticationMiddleware(OwinMiddleware a_next, CookieAuthenticationOptions a_options) : base(a_next) {
      m_options = a_options;
      if (string.IsNullOrEmpty(m_options.CookieName))
        m_options.CookieName = ".AspNet." + m_options.AuthenticationType;
    }

    public override async Task Invoke(IOwinContext a_context) {
      AuthenticationTicket restored = null;
      // In Passive mode this stub never reads the cookie at all; Katana's passive middleware still
      // authenticates when the application asks for its authentication type.
      if (m_options.AuthenticationMode == AuthenticationMode.Active) {
        restored = await AuthenticateAsync(a_context);
        if (restored != null)
          a_context.Request.User = new ClaimsPrincipal(restored.Identity);
      }
      a_context.Response.OnSendingHeaders(a_state => ApplyResponse(a_context, restored), null);
      await Next.Invoke(a_context);
    }

    /// <summary>
    /// The identity in the request's cookie, validated by the provider; null when there is none,
    /// it cannot be read, it has expired, or the provider rejects it.
    /// </summary>
    private async Task<AuthenticationTicket> AuthenticateAsync(IOwinContext a_context) {
      var value = m_options.CookieManager.GetRequestCookie(a_context, m_options.CookieName);
      if (string.IsNullOrEmpty(value))
        return null;
      var ticket = TicketFormat.Unprotect(value, PURPOSE);
      if (ticket == null || ticket.Properties.ExpiresUtc.HasValue && ticket.Properties.ExpiresUtc.Value < DateTimeOffset.UtcNow)
        return null;
      var context = new CookieValidateIdentityContext(a_context, ticket, m_options);
      await m_options.Provider.ValidateIdentity(context);
      return context.Identity == null ? null : new AuthenticationTicket(context.Identity, context.Properties);
    }

    private void ApplyResponse(IOwinContext a_context, AuthenticationTicket a_restored) {
      var authentication = a_context.Authentication;
      var grant = authentication.AuthenticationResponseGrant;
      var revoke = authentication.AuthenticationResponseRevoke;
      var cookieOptions = new CookieOptions {
        Domain = m_options.CookieDomain,
        Path = m_options.CookiePath ?? "/",
        HttpOnly = m_options.CookieHttpOnly,
        SameSite = m_options.CookieSameSite,
        Secure = m_options.CookieSecure == CookieSecureOption.Always || m_options.CookieSecure == CookieSecureOption.SameAsRequest && a_context.Request.IsSecure
      };

      // Unlike Katana, sign-in and sign-out here add no no-cache headers to the response. A
      // sign-in on LoginPath also does not redirect to the return URL from the query string.
      if (grant != null && grant.Identity.AuthenticationType == m_options.AuthenticationType) {
        var properties = grant.Properties ?? new AuthenticationProperties();
        properties.IssuedUtc = DateTimeOffset.UtcNow;
        if (!properties.ExpiresUtc.HasValue)
          properties.ExpiresUtc = properties.IssuedUtc.Value.Add(m_options.ExpireTimeSpan);
        var signIn = new CookieResponseSignInContext(a_context, m_options, grant.Identity, properties);
        m_options.Provider.ResponseSignIn(signIn);
        if (signIn.Properties.IsPersistent)
          cookieOptions.Expires = signIn.Properties.ExpiresUtc.Value.UtcDateTime;
        m_options.CookieManager.AppendResponseCookie(a_context, m_options.CookieName,
          TicketFormat.Protect(new AuthenticationTicket(signIn.Identity, signIn.Properties), PURPOSE), cookieOptions);
        return;
      }

      if (revoke != null && (revoke.AuthenticationTypes == null || revoke.AuthenticationTypes.Length == 0
                             || revoke.AuthenticationTypes.Contains(m_options.AuthenticationType, StringComparer.Ordinal))) {
        m_options.CookieManager.DeleteCookie(a_context, m_options.CookieName, cookieOptions);
        return;
      }

      if (a_restored != null && m_options.SlidingExpiration && a_restored.Properties.IssuedUtc.HasValue && a_restored.Properties.ExpiresUtc.HasValue) {
        // Past half of its lifetime a cookie is issued again for the whole span.
        var issued = a_restored.Properties.IssuedUtc.Value;
        var expires = a_restored.Properties.ExpiresUtc.Value;
        if (DateTimeOffset.UtcNow - issued > TimeSpan.FromTicks((expires - issued).Ticks / 2)) {
          a_restored.Properties.IssuedUtc = DateTimeOffset.UtcNow;
          a_restored.Properties.ExpiresUtc = DateTimeOffset.UtcNow + (expires - issued);
          if (a_restored.Properties.IsPersistent)
            cookieOptions.Expires = a_restored.Properties.ExpiresUtc.Value.UtcDateTime;
          m_options.CookieManager.AppendResponseCookie(a_context, m_options.CookieName, TicketFormat.Protect(a_restored, PURPOSE), cookieOptions);
        }
      }

      // Only Active mode redirects, and the return URL is always the current request. Katana also
      // redirects for a challenge that names a passive middleware, and it uses the challenge's
      // RedirectUri when that is set.
      if (a_context.Response.StatusCode == 401 && m_options.AuthenticationMode == AuthenticationMode.Active && m_options.LoginPath.HasValue) {
        var returnUrl = a_context.Request.PathBase + a_context.Request.Path + a_context.Request.QueryString;
        var loginUri = a_context.Request.PathBase + m_options.LoginPath + "?" + m_options.ReturnUrlParameter + "=" + Uri.EscapeDataString(returnUrl);
        m_options.Provider.ApplyRedirect(new CookieApplyRedirectContext(a_context, m_options, loginUri));
      }
    }
  }

  /// <summary>
  /// Writes a ticket into a cookie value protected with the site's machine key, and reads it back.
  /// </summary>
  public static class TicketFormat {
    public static string Protect(AuthenticationTicket a_ticket, string a_purpose) {
      using (var stream = new MemoryStream()) {
        using (var writer = new BinaryWriter(stream)) {
          var identity = a_ticket.Identity;
          writer.Write(identity.AuthenticationType ?? string.Empty);
          writer.Write(identity.NameClaimType);
          writer.Write(identity.RoleClaimType);
          var claims = identity.Claims.ToList();
          writer.Write(claims.Count);
          foreach (var claim in claims) {
            writer.Write(claim.Type);
            writer.Write(claim.Value);
            writer.Write(claim.ValueType);
            writer.Write(claim.Issuer);
          }
          var properties = a_ticket.Properties.Dictionary;
          writer.Write(properties.Count);
          foreach (var pair in properties) {
            writer.Write(pair.Key);
            writer.Write(pair.Value ?? string.Empty);
          }
        }
        return HttpServerUtility.UrlTokenEncode(MachineKey.Protect(stream.ToArray(), a_purpose));
      }
    }

    public static AuthenticationTicket Unprotect(string a_value, string a_purpose) {
      try {
        var data = MachineKey.Unprotect(HttpServerUtility.UrlTokenDecode(a_value), a_purpose);
        using (var reader = new BinaryReader(new MemoryStream(data))) {
          var authenticationType = reader.ReadString();
          var identity = new ClaimsIdentity(authenticationType, reader.ReadString(), reader.ReadString());
          for (int index = 0, count = reader.ReadInt32(); index < count; index++)
            identity.AddClaim(new Claim(reader.ReadString(), reader.ReadString(), reader.ReadString(), reader.ReadString()));
          var properties = new Dictionary<string, string>(StringComparer.Ordinal);
          for (int index = 0, count = reader.ReadInt32(); index < count; index++)
            properties[reader.ReadString()] = reader.ReadString();
          return new AuthenticationTicket(identity, new AuthenticationProperties(properties));
        }
      }
      catch (Exception exception) when (exception is System.Security.Cryptography.CryptographicException || exception is FormatException
                                        || exception is EndOfStreamException || exception is ArgumentException || exception is NullReferenceException) {
        return null;
      }
    }
  }
}

namespace Owin {
  public static class CookieAuthenticationExtensions {
    public static IAppBuilder UseCookieAuthentication(this IAppBuilder a_app, CookieAuthenticationOptions a_options) =>
      a_app.Use(typeof(CookieAuthenticationMiddleware), a_options);
  }

  public static class AppBuilderSecurityExtensions {
    private const string DEFAULT_SIGN_IN_KEY = "SecurityConstants.DefaultSignInAsAuthenticationType";

    /// <summary>
    /// The authentication type under which external sign-ins are kept by default.
    /// </summary>
    public static void SetDefaultSignInAsAuthenticationType(this IAppBuilder a_app, string a_authenticationType) =>
      a_app.Properties[DEFAULT_SIGN_IN_KEY] = a_authenticationType;

    public static string GetDefaultSignInAsAuthenticationType(this IAppBuilder a_app) =>
      a_app.Properties.TryGetValue(DEFAULT_SIGN_IN_KEY, out var value) ? (string)value : null;
  }
}
