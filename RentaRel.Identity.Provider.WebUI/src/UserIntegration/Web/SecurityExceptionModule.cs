/*
 * HTTP module that turns an unhandled error whose base exception is a SecurityException into a
 * redirect to Vip.SignOn, passing the requested page as RelayState; other errors are left alone.
 */
using System;
using System.Web;
using System.Security;

namespace UserIntegration.Web
{
    public class SecurityExceptionModule :IHttpModule
    {
        public void Dispose()
        {
        }

        public void Init(HttpApplication a_context)
		{
			a_context.Error += context_Error;
		}

        void context_Error(object a_sender, EventArgs a_e)
        {
            HttpContext context = HttpContext.Current;
            Exception exception = context.Server.GetLastError();

            if (exception == null || !(exception.GetBaseException() is SecurityException))
                return;

            context.Server.ClearError();
            HttpRequest request = context.Request;
            string applicationPath = request.ApplicationPath.TrimEnd('/');
            // ToAppRelative gives "~/page.aspx?x=1"; Substring(2) drops "~/", leaving
            // "page.aspx?x=1", which is URL-encoded into RelayState.
            string relativeUrl = VirtualPathUtility.ToAppRelative(request.RawUrl).Substring(2);
            context.Response.Redirect(applicationPath + "/Vip.SignOn?RelayState=" + HttpUtility.UrlEncode(relativeUrl));
        }
    }
}
