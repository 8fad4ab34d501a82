/*
 * Catches unhandled request errors whose innermost exception is a SecurityException, clears the
 * error and redirects the browser to a fixed page under the application root.
 */
using System;
using System.Web;
using System.Security;
using System.Security.Principal;

namespace RentaRel.Framework.SecurityModules.VIP
{
    public class SecurityExceptionModule : IHttpModule
    {
        #region IHttpModule Members

        public void Dispose()
        {
        }

        public void Init(HttpApplication context)
        {
            context.Error += new EventHandler(context_Error);
        }

        #endregion

        #region Private Members

        private void context_Error(object sender, EventArgs e)
        {
            HttpContext context = HttpContext.Current;
            // GetBaseException unwraps inner exceptions, so a wrapped SecurityException still
            // matches; no last error leaves ex null.
            Exception ex = context.Server.GetLastError()?.GetBaseException();
            if (ex is SecurityException)
            {
                context.Server.ClearError();
                // TrimEnd keeps a root path "/" from producing "//Pages".
                context.Response.Redirect((context.Request.ApplicationPath ?? string.Empty).TrimEnd('/') + "/Pages/RightUnavailable.aspx");
            }
        }

        #endregion
    }
}
