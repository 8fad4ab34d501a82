/*
 * Gives web controls a cached view of their page as IVbpBasePage and builds the application root
 * URL from the request's server variables.
 */
using System.Web;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
#pragma warning disable 1584,1711,1572,1581,1580
namespace RentaRel.BusinessPlatform.Common.Web.Controls
{
    /// <summary>
    /// Klasa bazowa dla kontrolek web.
    /// </summary>
    public class VbpBaseWebControl : BaseWebControl
    {
        #region Protected fields

        /// <summary>
        /// Strona.
        /// </summary>
        protected IVbpBasePage m_page;

        #endregion

        #region Properties

        /// <summary>
        /// Strona w, której osadzona jest kontrolka.
        /// </summary>
        public IVbpBasePage AppPage
        {
            get
            {
                // The cast is stored once it succeeds; if the page is not an IVbpBasePage, the
                // result stays null and the cast is retried on each access.
                if (m_page == null)
                    m_page = Page as IVbpBasePage;
                return m_page;
            }
        }

      
        #endregion
        /// <summary>
        /// Zwraca adres aplikacji na podstawie informacji z requesta.
        /// </summary>
        /// <returns>Adres aplikacji.</returns>
        public string GetApplicationUrl()
        {
            HttpContext context = HttpContext.Current ;
            string appUrl = (string) context.Cache.Get("ApplicationUrl");

            // A non-empty cached "ApplicationUrl" is returned as it is, and the server variables
            // are not read.
            if (string.IsNullOrEmpty(appUrl))
            {
                string secure = context.Request.ServerVariables.Get("SERVER_PORT_SECURE");
                string port = context.Request.ServerVariables.Get("SERVER_PORT");
                string server = context.Request.ServerVariables.Get("SERVER_NAME");

                if (secure.Equals("off", System.StringComparison.OrdinalIgnoreCase) || secure.Equals("0"))
                    secure = "http://";
                else
                    secure = "https://";

                if (port.Equals("80")) 
                    port = string.Empty;
                else
                    port = ":" + port;

                appUrl = string.Format("{0}{1}{2}{3}", secure, server, port, context.Request.ApplicationPath);

            }
            return appUrl;
        }
    }
}
