/*
 * Screen size is gathered over two requests: GenerateScriptClientInfo registers a jQuery startup
 * script that posts the browser's available height and width back to the current path, and
 * GetClientInfoInformation reads those form fields on that post and stores a ClientProperties in
 * session under CLIENT_INFO_SESSION. Both check that session key first, so once it is set neither
 * does anything.
 */
using System.Text;
using System.Web;
using System.Web.UI;

namespace RentaRel.BusinessPlatform.Common.Web.Controls
{
    public class ClientProperties
    {
        #region Fields

        /// <summary>
        /// These values are both the keys posted by the script and the Request.Form keys read back,
        /// so one constant serves both sides.
        /// </summary>
        private const string AVAILABLE_HEIGHT_NAME = "AVAILABLE_HEIGHT_NAME";
        private const string AVAILABLE_WIDTH_NAME = "AVAILABLE_WIDTH_NAME";
        public const string CLIENT_INFO_SESSION = "CLIENT_INFO";

        #endregion

        public int AvailableHeight { get; set; }
        public int AvailableWidth { get; set; }

        /// <summary>
        /// Emits script once per session that posts screen size back to the same URL.
        /// </summary>
        public static void GenerateScriptClientInfo(Page a_oPage)
        {
            if (HttpContext.Current.Session[CLIENT_INFO_SESSION] == null)
            {
                var generator = new StringBuilder();
                // Doubled braces are literal braces for AppendFormat, and the path is
                // JavaScript-encoded before it goes inside the quoted url.
                generator.AppendFormat(
    @"<script type=""text/javascript"">$(document).ready(function() {{$.ajax({{cache: false,  type: ""POST"", url: ""{0}"", data: {{ {1}: screen.availHeight , {2}: screen.availWidth }} }}) }} );;</script>",
                    HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.Path), AVAILABLE_HEIGHT_NAME, AVAILABLE_WIDTH_NAME);

                // Using the session key as the script key means a second call in the same page
                // request registers the script only once.
                a_oPage.ClientScript.RegisterStartupScript(a_oPage.GetType(), CLIENT_INFO_SESSION, generator.ToString());
            }
        }

        public static void GetClientInfoInformation()
        {
            if (HttpContext.Current.Session[CLIENT_INFO_SESSION] == null)
            {
                var info = new ClientProperties();
                // Either field alone counts as received, and a missing one stays 0.
                var aquired = false;
                if (HttpContext.Current.Request.Form[AVAILABLE_WIDTH_NAME] != null)
                {
                    aquired = true;
                    // A non-numeric value makes int.Parse throw.
                    info.AvailableWidth = int.Parse(HttpContext.Current.Request.Form[AVAILABLE_WIDTH_NAME]);
                }
                if (HttpContext.Current.Request.Form[AVAILABLE_HEIGHT_NAME] != null)
                {
                    aquired = true;
                    info.AvailableHeight = int.Parse(HttpContext.Current.Request.Form[AVAILABLE_HEIGHT_NAME]);
                }
                // On an ordinary request neither field is present, so nothing is stored and the
                // page renders as usual.
                if (aquired)
                {
                    HttpContext.Current.Session[CLIENT_INFO_SESSION] = info;
                    // The size post gets no page content; once stored, later requests skip this.
                    HttpContext.Current.Response.End();
                }
            }
        }
    }
}
