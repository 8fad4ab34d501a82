// Stand-in for ASP.NET Identity's OWIN integration (package Microsoft.AspNet.Identity.Owin, not
// served): per-request managers made by a factory and kept in the request's OWIN context, and the
// cookie that holds an external sign-in until the user logs in.
using System;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;

namespace Microsoft.AspNet.Identity.Owin {
  /// <summary>
  /// Options of the factory that makes a per-request object.
  /// </summary>
  public class IdentityFactoryOptions<T> where T : IDisposable {
    public Func<IdentityFactoryOptions<T>, IOwinContext, T> Create { get; set; }
  }

  /// <summary>
  /// Makes the object for each request and keeps it in the request's context.
  /// </summary>
  public class IdentityFactoryMiddleware<T> : OwinMiddleware where T : IDisposable {
    private readonly IdentityFactoryOptions<T> m_options;

    public IdentityFactoryMiddleware(OwinMiddleware a_next, IdentityFactoryOptions<T> a_options) : base(a_next) {
      m_options = a_options;
    }

    public override async Task Invoke(IOwinContext a_context) {
      var instance = m_options.Create(m_options, a_context);
      a_context.Set(instance);
      // The request is handled after the pipeline has run, so the object lives until the response is sent.
      a_context.Response.OnSendingHeaders(a_state => instance?.Dispose(), null);
      await Next.Invoke(a_context);
    }
  }
}

namespace Owin {
  public static class AppBuilderExtensions {
    public static IAppBuilder CreatePerOwinContext<T>(this IAppBuilder a_app, Func<IdentityFactoryOptions<T>, IOwinContext, T> a_createCallback) where T : class, IDisposable =>
      a_app.Use(typeof(IdentityFactoryMiddleware<T>), new IdentityFactoryOptions<T> { Create = a_createCallback });

    /// <summary>
    /// A passive cookie, for five minutes, that holds the identity of an external sign-in.
    /// </summary>
    public static void UseExternalSignInCookie(this IAppBuilder a_app, string a_externalAuthenticationType) {
      a_app.SetDefaultSignInAsAuthenticationType(a_externalAuthenticationType);
      a_app.UseCookieAuthentication(new CookieAuthenticationOptions {
        AuthenticationType = a_externalAuthenticationType,
        AuthenticationMode = AuthenticationMode.Passive,
        CookieName = ".AspNet." + a_externalAuthenticationType,
        ExpireTimeSpan = TimeSpan.FromMinutes(5)
      });
    }
  }
}
