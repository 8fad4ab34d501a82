using System;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using RentaRel.Framework.Mvc.ConfigurationSections;

namespace RentaRel.Tests.RentaRelFrameworkMvc
{
  /// <summary>
  /// Stands in for the ASP.NET host in tests: an HttpContext for a URL with a session and an
  /// application instance, and the Global.asax type the host would have compiled (Mono keeps it
  /// in HttpApplicationFactory).
  /// </summary>
  internal static class TestWeb
  {
    static TestWeb()
    {
      if (AppDomain.CurrentDomain.GetData(".appPath") == null)
      {
        AppDomain.CurrentDomain.SetData(".appVPath", "/");
        AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
      }
    }

    /// <summary>
    /// Makes the current request: a GET of the URL by the user (anonymous when null), with an in-process session.
    /// </summary>
    public static HttpContext NewRequest(string a_url, IPrincipal a_user = null)
    {
      var uri = new Uri(a_url);
      var context = new HttpContext(new HttpRequest("", uri.GetLeftPart(UriPartial.Path), uri.Query.TrimStart('?')), new HttpResponse(new StringWriter()));
      context.User = a_user ?? new GenericPrincipal(new GenericIdentity(""), new string[0]);
      SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer(Guid.NewGuid().ToString("N"),
        new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
      var application = new HttpApplication();
      typeof(HttpApplication).GetField("context", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(application, context);
      context.ApplicationInstance = application;
      HttpContext.Current = context;
      return context;
    }

    /// <summary>
    /// Gives a controller the request as its context.
    /// </summary>
    public static T Attach<T>(T a_controller, HttpContext a_context, RouteCollection a_routes = null) where T : Controller
    {
      var wrapper = new HttpContextWrapper(a_context);
      var routeData = new RouteData();
      a_controller.ControllerContext = new ControllerContext(wrapper, routeData, a_controller);
      a_controller.Url = new UrlHelper(new RequestContext(wrapper, routeData), a_routes ?? new RouteCollection());
      return a_controller;
    }

    /// <summary>
    /// Runs an action result against a response and returns what it wrote.
    /// </summary>
    public static string Execute(ActionResult a_result, Controller a_controller)
    {
      var writer = new StringWriter();
      var context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(writer));
      a_result.ExecuteResult(new ControllerContext(new HttpContextWrapper(context), new RouteData(), a_controller));
      return writer.ToString();
    }

    /// <summary>
    /// Sets the type the host reports as the application's Global.asax, with the application started.
    /// </summary>
    public static void SetGlobalAsaxType(Type a_type)
    {
      var factoryType = typeof(HttpApplication).Assembly.GetType("System.Web.HttpApplicationFactory");
      var factory = factoryType.GetField("theFactory", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
      factoryType.GetField("app_type", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(factory, a_type);
      factoryType.GetField("app_start_needed", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(factory, false);
    }

    /// <summary>
    /// A security section with query-string encryption keys, as a site's SecurityConfig would give.
    /// </summary>
    public static SecurityMvcWebConfigurationSection Security(bool a_encrypt = false, bool a_allowUnencrypted = false, bool a_businessLimits = false)
    {
      var section = new SecurityMvcWebConfigurationSection
      {
        EncryptQueryString = a_encrypt,
        AllowUnencryptedQueryString = a_allowUnencrypted,
        EnableBusinessLimitsFilter = a_businessLimits,
        UrlEncryptionHmacKey = "hmac-key-for-tests",
        UrlEncrytpionKey = "0123456789abcdef",
        UrlEncryptionInitializationVector = "fedcba9876543210"
      };
      SecurityMvcWebConfigurationSection.Current = section;
      return section;
    }
  }

  /// <summary>
  /// The application class a site's Global.asax derives from, kept in this assembly so start-up
  /// registration scans it.
  /// </summary>
  public class TestSiteApplication : HttpApplication
  {
  }

  /// <summary>
  /// What the host compiles from Global.asax.
  /// </summary>
  public class TestGlobalAsax : TestSiteApplication
  {
  }
}
