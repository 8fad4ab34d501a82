/*
 * Builds the absolute base URL of the application for the current request, preferring
 * proxy-forwarded values over the Host header and the request URL.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace RentaRel.Framework.Mvc.Extensions
{
    public static class RequestExtensions
    {
        public static string GetBaseUrl(this HttpRequestBase context)
        {
            //Need to work out the host name and port.
            string hostName = null;
            string portName = null;

            var host = context.Headers["Host"];

            if (!string.IsNullOrEmpty(host))
            {
                // Host header may contain port: hostname:port
                var parts = host.Split(':');
                hostName = parts[0];

                if (parts.Length > 1)
                {
                    portName = parts[1];
                }
            }

            // Content("~") gives the application's root path, which is appended last.
            var appPath = new UrlHelper(context.RequestContext).Content("~");
            // Each part falls back in order: the X-Forwarded server variable, then the Host header
            // part, then the request URL.
            var scheme = context.ServerVariables["HTTP_X_FORWARDED_PROTO"].IfNullOrEmpty(context.Url.Scheme);
            var serverName = context.ServerVariables["HTTP_X_FORWARDED_HOST"].IfNullOrEmpty(hostName.IfNullOrEmpty(context.Url.Host));
            var port = context.ServerVariables["HTTP_X_FORWARDED_PORT"].IfNullOrEmpty(portName.IfNullOrEmpty(context.Url.Port.ToString()));

            // The port is left out only when it is the default for the scheme: https with 443 or
            // http with 80 drops it, while https with 8443 keeps :8443.
            if (!string.IsNullOrEmpty(port)
                && (!string.Equals(scheme, "http", StringComparison.OrdinalIgnoreCase)
                    || port != "80")
                && (!string.Equals(scheme, "https", StringComparison.OrdinalIgnoreCase)
                    || port != "443"))
            {
                return scheme + "://" + serverName + ":" + port + appPath;
            }

            return scheme + "://" + serverName + appPath;
        }
    }
}
