using System;
using System.Web;

namespace RentaRel.Framework.Data.Web
{
  /// <summary>
  /// Opens a data context scope around each request's handler and closes it after, so the pages and controls of a
  /// site reach their contexts through <see cref="WebDataContextManager"/>. Listed in the site's httpModules.
  /// </summary>
  public class DataContextModule : IHttpModule
  {
    private const string SCOPE_KEY = "RentaRel.Framework.Data.Web.DataContextScope";

    public void Init(HttpApplication a_application)
    {
      a_application.PreRequestHandlerExecute += (a_sender, a_e) => HttpContext.Current.Items[SCOPE_KEY] = SimpleDataContextManager.CreateScoped();
      a_application.PostRequestHandlerExecute += (a_sender, a_e) => (HttpContext.Current.Items[SCOPE_KEY] as IDisposable)?.Dispose();
    }

    public void Dispose()
    {
    }
  }
}
