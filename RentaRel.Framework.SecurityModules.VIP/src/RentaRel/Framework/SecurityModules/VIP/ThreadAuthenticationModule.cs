/*
 * Before each request's handler runs, sets the thread principal and the request user to
 * AuthorizationProviderFactory.CurrentUser, falling back to the existing request user when that is
 * null.
 */
using System;

using System.Web;
using System.Threading;
using System.Security.Principal;

using RentaRel.Framework.AuthorizationProviders;

namespace RentaRel.Framework.SecurityModules.VIP
{
  public class ThreadAuthenticationModule : IHttpModule
  {
    #region IHttpModule Members

    public void Dispose()
    {
    }

    public void Init(HttpApplication context)
    {
      context.PreRequestHandlerExecute += new EventHandler(context_PreRequestHandlerExecute);
    }

    #endregion

    #region Private Members

    private void context_PreRequestHandlerExecute(object sender, EventArgs e)
    {
      HttpContext context = HttpContext.Current;
      IPrincipal principal = AuthorizationProviderFactory.CurrentUser ?? context.User;
      // Assigning both keeps Thread.CurrentPrincipal and HttpContext.User pointing at the same
      // principal.
      Thread.CurrentPrincipal = principal;            
      context.User = principal;
    }
    #endregion
  }
}
