/*
 * Forwards an incoming ASP.NET request to the scheduler REST service and relays its answer back to
 * the caller. The static constructor reads the service base URL and token cookie name from app
 * settings once, and every request uses them. ProcessRequest builds the target URL, copies the
 * method, content type, the two allowed cookies and the body, then copies the response content
 * type and body back. When the service fails, it mirrors the status code (or 500), logs the
 * failure and relays whatever error body came back.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using RentaRel.Framework.Log;

namespace RentaRel.Scheduler.Client
{
    /// <summary>
    /// Reverse proxy do serwera Scheduler'a.
    /// Pozwala komunikować się z Widgętami Jquery'm, wykorzystując HttpOnly cookies
    /// </summary>
    public class SchedulerReverseProxy : IHttpHandler
    {
        static SchedulerReverseProxy()
        {
            // A missing setting becomes an empty string, and the trailing slash is trimmed because
            // PathInfo starts with '/': base ".../api/" with PathInfo "/jobs" and query "?id=3"
            // gives ".../api/jobs?id=3".
            SchedulerServiceRestApiUrl = (ConfigurationManager.AppSettings["schedulerServiceRestApiUrl"] ?? "").TrimEnd('/');
            // If schedulerServiceName is absent, the null concatenates as empty and the cookie
            // name is just ".token".
            SchedulerTokenCookieName = ConfigurationManager.AppSettings["schedulerServiceName"] + ".token";
        }

        public static string SchedulerServiceRestApiUrl { get; }
        public static string SchedulerTokenCookieName { get; }

        /// <summary>
        /// Cookie ustawiany przez Scheduler odpowiadający za ustawienie języka komunikatów
        /// </summary>
        public const string LocalizationCookie = "rentarel.arch.web.user_language";

        /// <summary>
        /// One instance may serve many requests, which works because the handler keeps only static
        /// read-only state.
        /// </summary>
        public bool IsReusable => true;

        public void ProcessRequest(HttpContext context)
        {
            var requestUrl = SchedulerServiceRestApiUrl + context.Request.PathInfo + context.Request.Url.Query;
            var request = (HttpWebRequest)WebRequest.Create(requestUrl);
            request.Method = context.Request.HttpMethod;
            request.ContentType = context.Request.ContentType;
            
            //Copy cookies
            foreach (var cookieName in context.Request.Cookies.AllKeys.Where(name => string.Equals(name, SchedulerTokenCookieName, StringComparison.OrdinalIgnoreCase)
                                                                                     || string.Equals(name, LocalizationCookie, StringComparison.OrdinalIgnoreCase)))
            {
                // The container is created only when a matching cookie exists, so requests without
                // one carry no cookies.
                if (request.CookieContainer == null)
                {
                    request.CookieContainer = new CookieContainer();
                }
                var origCookie = context.Request.Cookies[cookieName];
                // Only name and value are copied; the domain and path come from the target URI.
                request.CookieContainer.Add(request.RequestUri, new Cookie(origCookie.Name, origCookie.Value));
            }

            //Copy contents
            if (context.Request.ContentLength > 0)
            {
                // The request stream is opened only after method, content type and cookies are
                // set, since HttpWebRequest rejects header changes once the body is started.
                context.Request.InputStream.CopyTo(request.GetRequestStream());
            }

            try
            {
                //Get response
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    context.Response.ContentType = response.ContentType;
                    // An unknown length is -1, so only an explicit zero skips the copy.
                    if (response.ContentLength != 0)
                    {
                        response.GetResponseStream()?.CopyTo(context.Response.OutputStream);
                    }
                }
            }
            catch (WebException exc)
            {
                //When error is returned from scheduler service
                var webResponse = exc.Response as HttpWebResponse;
                // A failure with no HTTP response, such as a connection error, has no status to
                // mirror.
                if (webResponse != null)
                {
                    context.Response.StatusCode = (int)webResponse.StatusCode;
                }
                else
                {
                    context.Response.StatusCode = 500;
                }
                var responseHeaders = exc.Response?.Headers.ToString();
                var responseContentLength = exc.Response?.ContentLength;
                Logger.LogError($"Błąd przy wywołaniu usługi {requestUrl}. Headers: {responseHeaders},\nContent Length: {responseContentLength}", exc);
                // A null response or missing content type also counts as non-JSON here.
                if (exc.Response?.ContentType?.Contains("application/json") != true) //Only for non-json
                {
                    //Exception text and headers stay in the log; the user sees only the kind of failure
                    context.Response.Write($"<b>Exception</b>\n<pre>{exc.Status}</pre>\n");
                    context.Response.Write(
                        $"<b>Content</b>\n<pre>Content Length = {responseContentLength}\nContent Starts from new line</pre>\n");
                }

                // For JSON errors this body is the only output.
                exc.Response?.GetResponseStream()?.CopyTo(context.Response.OutputStream);
                exc.Response?.Dispose();
            }
        }
    }
}
