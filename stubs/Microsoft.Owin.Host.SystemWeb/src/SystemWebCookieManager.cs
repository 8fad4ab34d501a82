// Stand-in for Katana's System.Web host (package Microsoft.Owin.Host.SystemWeb, not served): cookie
// managers that read and write cookies through the ASP.NET request and response, so that cookies
// set by ASP.NET and by OWIN middleware do not overwrite each other.
using System;
using System.Web;
using Microsoft.Owin.Infrastructure;

namespace Microsoft.Owin.Host.SystemWeb {
  public class SystemWebCookieManager : ICookieManager {
    public string GetRequestCookie(IOwinContext a_context, string a_key) => HttpContextOf(a_context).Request.Cookies[a_key]?.Value;

    public void AppendResponseCookie(IOwinContext a_context, string a_key, string a_value, CookieOptions a_options) {
      var cookie = new HttpCookie(a_key, a_value) {
        Domain = a_options.Domain,
        Path = a_options.Path ?? "/",
        HttpOnly = a_options.HttpOnly,
        Secure = a_options.Secure
      };
      if (a_options.Expires.HasValue)
        cookie.Expires = a_options.Expires.Value;
      if (a_options.SameSite.HasValue) {
        // HttpCookie.SameSite (.NET 4.7.2) is missing from Mono's System.Web: set where the runtime has it.
        var property = typeof(HttpCookie).GetProperty("SameSite");
        property?.SetValue(cookie, Enum.Parse(property.PropertyType, a_options.SameSite.Value.ToString()));
      }
      HttpContextOf(a_context).Response.AppendCookie(cookie);
    }

    public void DeleteCookie(IOwinContext a_context, string a_key, CookieOptions a_options) {
      AppendResponseCookie(a_context, a_key, string.Empty, new CookieOptions {
        Domain = a_options.Domain, Path = a_options.Path, HttpOnly = a_options.HttpOnly, Secure = a_options.Secure,
        SameSite = a_options.SameSite, Expires = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)
      });
    }

    private static HttpContextBase HttpContextOf(IOwinContext a_context) =>
      a_context.Get<HttpContextBase>(typeof(HttpContextBase).FullName) ?? throw new InvalidOperationException("The OWIN context has no ASP.NET request.");
  }

  /// <summary>
  /// The ASP.NET cookie manager; values are short enough here to stay in one cookie.
  /// </summary>
  public class SystemWebChunkingCookieManager : SystemWebCookieManager {
  }
}
