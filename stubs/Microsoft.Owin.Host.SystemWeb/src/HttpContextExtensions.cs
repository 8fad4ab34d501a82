// Stand-in for Katana's System.Web host (package Microsoft.Owin.Host.SystemWeb, not served): gives
// an ASP.NET request its OWIN context. The environment is made once per request and kept in
// HttpContext.Items under "owin.Environment", where a pipeline run for the request finds it too.
using Microsoft.Owin;
using Microsoft.Owin.Host.SystemWeb;

namespace System.Web {
  public static class HttpContextExtensions {
    public const string OWIN_ENVIRONMENT_KEY = "owin.Environment";

    /// <summary>
    /// The OWIN context of the request.
    /// </summary>
    public static IOwinContext GetOwinContext(this HttpContext a_context) {
      if (a_context == null)
        throw new ArgumentNullException(nameof(a_context));
      return GetOwinContext(new HttpContextWrapper(a_context));
    }

    /// <summary>
    /// The OWIN context of the request.
    /// </summary>
    public static IOwinContext GetOwinContext(this HttpContextBase a_context) {
      if (a_context == null)
        throw new ArgumentNullException(nameof(a_context));
      var environment = a_context.Items[OWIN_ENVIRONMENT_KEY] as OwinEnvironment;
      if (environment == null) {
        environment = new OwinEnvironment(a_context);
        a_context.Items[OWIN_ENVIRONMENT_KEY] = environment;
      }
      return new OwinContext(environment);
    }
  }

  public static class HttpRequestExtensions {
    /// <summary>
    /// The OWIN context of the request's HttpContext.
    /// </summary>
    public static IOwinContext GetOwinContext(this HttpRequest a_request) {
      if (a_request == null)
        throw new ArgumentNullException(nameof(a_request));
      return HttpContext.Current?.Request == a_request
        ? HttpContext.Current.GetOwinContext()
        : throw new InvalidOperationException("The request is not the current request.");
    }

    /// <summary>
    /// The OWIN context of the request's HttpContext.
    /// </summary>
    public static IOwinContext GetOwinContext(this HttpRequestBase a_request) {
      if (a_request == null)
        throw new ArgumentNullException(nameof(a_request));
      return a_request.RequestContext.HttpContext.GetOwinContext();
    }
  }
}
