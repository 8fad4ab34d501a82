/*
 * Gives server controls access to their hosting page and builds the application's base URL.
 * AppPage casts the hosting page to IVbpBasePage on demand, and GetApplicationUrl returns a URL
 * from the "ApplicationUrl" cache entry or from the request's server variables.
 */
using System;
using System.Web;
using System.Web.UI;
using RentaRel.Framework.Data;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;

namespace RentaRel.BusinessPlatform.Web.Controls
{
    /// <summary>
    /// Bazowa kontrolka serwerowa dla wszystkich innych kontrolek serwerowych.
    /// </summary>
    public class VbpBaseWebControl : BaseWebControl
    {
        protected IVbpBasePage m_page;
        /// <summary>
        /// Odczytaj bazwą stronę, na której zamieszczono kontrolkę.
        /// </summary>
        public IVbpBasePage AppPage
        {
            get
            {
                // The cast is retried on each read while it yields null, so a control on a page
                // that is not an IVbpBasePage always gets null.
                if (m_page == null)
                    m_page = this.Page as IVbpBasePage;
                return m_page;
            }
        }

        public string GetApplicationUrl()
        {
            HttpContext context = HttpContext.Current;
            // A non-empty cached value is returned as is; otherwise the URL is built from the
            // current request.
            string appUrl = (string)context.Cache.Get("ApplicationUrl");
            if (string.IsNullOrEmpty(appUrl))
            {
                string isHttthos = context.Request.ServerVariables.Get("SERVER_PORT_SECURE");
                string port = context.Request.ServerVariables.Get("SERVER_PORT");
                string url = context.Request.ServerVariables.Get("SERVER_NAME");
                // The value "off" (any case) or "0" means a plain connection; any other value
                // selects https.
                if (isHttthos.Equals("off", StringComparison.OrdinalIgnoreCase) || isHttthos.Equals("0"))
                {
                    isHttthos = "http://";
                }
                else
                {
                    isHttthos = "https://";
                }
                // Only the exact string "80" is dropped, so port 8080 gives ":8080".
                if (port.Equals("80"))
                {
                    port = String.Empty;
                }
                else
                {
                    port = ":" + port;
                }

                appUrl = $"{isHttthos}{url}{port}{context.Request.ApplicationPath}";
            }

            return appUrl;
        }
    }
}
