/*
 * Renders, for NLog layouts under the name "webContextData", a JSON snapshot of the current HTTP
 * request shaped as {"WEBDATA":{"SessionId":…,"UserInfo":…,"RequestUrl":…,"Headers":{…}}}. Each
 * part comes from its own helper, and session, URL and server variables fall back to "undefined"
 * or an empty result when the request is not far enough along to have them. Append writes nothing
 * when there is no current HttpContext. GenerateContextDataString is virtual, so a subclass can
 * change the payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using NLog.LayoutRenderers;
using Newtonsoft.Json;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Common.Web.Logging
{
    [LayoutRenderer("webContextData")]
    public class WebContextDataRenderer : LayoutRenderer
    {
        /// <summary>
        /// "undefined" means the request has no session object, for example before session state is
        /// acquired; an existing session with a null SessionID gives an empty string instead.
        /// </summary>
        private string GetSessionId(HttpContext httpContext)
        {
            var x = httpContext.Session;
            var retVal = "undefined";
            if (x != null)
            {
                var val = x.SessionID;
                retVal = val ?? "";
            }

            return retVal;
        }

        /// <summary>
        /// Uses whatever IUserInfo the container returns for this request, formatted as "ID -
        /// Login", for example "42 - admin"; a null instance gives "undefined".
        /// </summary>
        private string GetUserInfo()
        {
            var userInfo = ObjectBuilder.GetInstance<IUserInfo>();
            if (userInfo == null)
            {
                return "undefined";
            }

            return $"{userInfo.ID} - {userInfo.Login}";
        }
        private string GetRequestUrl(HttpContext httpContext)
        {
            // CurrentHandler is null until a handler has been mapped, so early log calls report
            // "undefined" rather than a URL.
            if (httpContext.CurrentHandler == null || string.IsNullOrWhiteSpace(httpContext.Request.Url.OriginalString))
            {
                return "undefined";
            }

            var val = httpContext.Request.Url.OriginalString;
            return val ?? "";
        }

        private Dictionary<string, string> GetHeaders(HttpContext httpContext)
        {
            // ALL_HTTP and ALL_RAW hold every header concatenated, so they are excluded too;
            // otherwise cookie and authorization values would reappear through them.
            var doNotShowHeaders = new List<string>()
            {
                "ALL_HTTP",
                "ALL_RAW",
                "HTTP_COOKIE",
                "HTTP_AUTHORIZATION",
                "AUTH_PASSWORD"
            };

            if (httpContext.CurrentHandler == null)
            {
                return new Dictionary<string, string>();
            }

            // Copies every server variable into a dictionary, then keeps only the names not
            // excluded above and values that are not null or empty.
            return httpContext.Request
                .ServerVariables.AllKeys
                    .ToDictionary(k => k, k => httpContext.Request.ServerVariables[k])
                .Where(k => !doNotShowHeaders.Contains(k.Key) && !string.IsNullOrEmpty(k.Value))
                .ToDictionary(k => k.Key, k => k.Value );
        }

        public virtual string GenerateContextDataString(HttpContext httpContext)
        {
            return JsonConvert.SerializeObject(new Dictionary<string, object>()
            {
                {
                    "WEBDATA", new Dictionary<string, object>
                    {
                        {"SessionId", GetSessionId(httpContext)},
                        {"UserInfo", GetUserInfo()},
                        {"RequestUrl", GetRequestUrl(httpContext)},
                        {"Headers", GetHeaders(httpContext)}
                    }
                }
            });
        }

        protected override void Append(StringBuilder builder, NLog.LogEventInfo logEvent)
        {
            var httpContext = HttpContext.Current;
            // Log calls made outside a request, such as on background threads, get an empty
            // rendering.
            if (httpContext != null)
            {
                builder.Append(GenerateContextDataString(httpContext));
            }
        }
    }
}
