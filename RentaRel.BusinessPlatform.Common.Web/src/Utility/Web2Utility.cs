/*
 * Static helpers for rewriting the request URL, ad-hoc encoding of HTML and JavaScript text,
 * building script include tags and finding the control collection that header resources go into.
 */
using System.Linq;
using System.Web;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Web.Controls;


namespace RentaRel.BusinessPlatform.Common.Web.Utility
{
    public static class Web2Utility
    {
        /// <summary>
        /// Returns the request URL with its path replaced by the current execution file path
        /// </summary>
        public static System.Uri GetUrlPath(this HttpRequest a_oRequest)
        {
            return new System.Uri(a_oRequest.Url.ToString().Replace(a_oRequest.Path, a_oRequest.CurrentExecutionFilePath));
        }

        /// <summary>
        /// Escapes HTML 
        /// </summary>        
        public static string EncodeHTML(string a_strHTML)
        {
            // Percent-style codes, not HTML entities: "<a/>" becomes "%3ca%2f%3e".
            return a_strHTML
                .Replace("<", "%3c")
                .Replace(">", "%3e")
                .Replace("/", "%2f")
                .Replace("\"", "%22")
                .Replace("'", "%27");
        }

        /// <summary>
        /// Encodes javascript string, allowing use of dynamic parameters in javascript
        /// </summary>
        public static string JavaScriptStringEncode(string a_param)
        {
            // Turns any \x escapes for : / = ? & + back into literal characters and leaves the
            // encoder's other escaping in place.
            return HttpUtility.JavaScriptStringEncode(a_param)
                .Replace("\\x3a", ":")
                .Replace("\\x2f", "/")
                .Replace("\\x3d", "=")
                .Replace("\\x3f", "?")
                .Replace("\\x26", "&")
                .Replace("\\x2b", "+");
        }

        internal static string MakeJavaScriptInclude(string a_strPath, string a_strCharset = null)
        {
            if (string.IsNullOrEmpty(a_strCharset))
            {
                // Each tag ends with a newline; the charset attribute is added only when one is
                // given.
                return $"<script src=\"{a_strPath}\" type=\"text/javascript\"></script>\n";
            }

            return $"<script src=\"{a_strPath}\" type=\"text/javascript\" charset=\"{a_strCharset}\"></script>\n";
        }

        public static ControlCollection GetHeaderControls(Control a_oPage)
        {
            if (a_oPage.Page?.Header != null)
            {
                // Prefers the child controls of the first ClientResourcesControl in the header, so
                // resources are placed inside it.
                var headerScripts = a_oPage.Page.Header.Controls.OfType<ClientResourcesControl>()
                                           .Select(a_control => a_control.Controls)
                                           .FirstOrDefault();

                return headerScripts ?? a_oPage.Page.Header.Controls;
            }

            // Without a page header, a new empty collection owned by a_oPage is returned; it is
            // not part of the control tree.
            return new ControlCollection(a_oPage);
        }


    }
}
