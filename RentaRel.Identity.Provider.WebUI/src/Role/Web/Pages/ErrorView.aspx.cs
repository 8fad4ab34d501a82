/*
 * Error page that shows the last recorded application exception and gives the error control a log
 * link built from the failed page's path in the query string.
 */
using System;
using System.Web;
using RentaRel.Framework;

using System.Web.UI.HtmlControls;

namespace Role.Web.Pages
{
    public class ErrorView : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Exception exception = Application["LastException"] as Exception;
            // Adding 14, the length of the marker, makes the substring start right after it. If
            // the marker is absent, LastIndexOf returns -1 and the start becomes 13.
            int startOfFileName = HttpContext.Current.Request.Url.ToString().LastIndexOf("aspxerrorpath=") + 14;
            string path = HttpContext.Current.Request.Url.ToString().Substring(startOfFileName);
            // Keeps only the last path segment; for example, /App/Pages/Edit.aspx gives
            // ../Edit.aspx.
            m_ctlError.LogOnPage = ".." + path.Substring(path.LastIndexOf('/'));
            m_ctlError.Visible = (exception != null);
        }

        protected HtmlGenericControl _vehStyle;
        protected VExceptionHandler.ExceptionHandler m_ctlError;
    }
}
