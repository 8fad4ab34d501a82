/*
 * Sends data to another URL through the user's browser by writing an HTML form that submits itself
 * as the response. Send first rewrites the destination's scheme to match the
 * HTTP_X_FORWARDED_PROTO server variable, then passes it to BuildPage. BuildPage writes the page,
 * turning each key/value pair into a hidden input whose name has a PBB_ prefix and whose value is
 * Base64. The body's onload handler posts the form, and without script a Continue button is shown
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Web;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web;

namespace RentaRel.Framework.AuthorizationProviders.VipCommunication.Web
{

    public static class PostBindingBuilder
    {
        static void BuildPage(string a_destinationUrl, IEnumerable<KeyValuePair<String, String>> a_dataToSend, HttpContext a_context)
        {
            a_context.Response.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine);
            a_context.Response.Write("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.1//EN\" \"http://www.w3.org/TR/xhtml11/DTD/xhtml11.dtd\">\r\n\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\" xml:lang=\"en\">" + Environment.NewLine);
            a_context.Response.Write("<head runat=\"server\"><title>Trwa łączenie ...</title></head>");
            a_context.Response.Write(Environment.NewLine + "<body onload=\"document.forms[0].submit()\">" + Environment.NewLine);
            a_context.Response.Write("<noscript><p><strong>Note:</strong>"+ VipCommunicationResource.NieObslugiwanyJScript +"</p></noscript>");

            a_context.Response.Write("<form action=\"" + a_destinationUrl + "\" method=\"post\"><div>");
            foreach (var l_keyValue in a_dataToSend)
            {
                // Each value is turned into bytes with Encoding.Default and then into Base64, and
                // PostBindingParser decodes it the same way by default. The PBB_ prefix is the
                // marker that PostBindingParser filters on.
                a_context.Response.Write("<input type=\"hidden\" name=\"PBB_" + l_keyValue.Key + "\" value=\"" +
                    Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(l_keyValue.Value)) + "\">");
            }
            a_context.Response.Write("<noscript><div><input type=\"submit\" value=\"Continue\"/></div></noscript>");
            a_context.Response.Write("</div></form>");
            a_context.Response.Write(Environment.NewLine + "</body>" + Environment.NewLine + "</html>");
            a_context.Response.Flush();
        }

        public static void Send(string a_destinationUrl, IEnumerable<KeyValuePair<String, String>> a_dataToSend, HttpContext a_context)
        {
            string l_scheme = a_context.Request.ServerVariables["HTTP_X_FORWARDED_PROTO"];
            Uri l_uri;
            // The scheme is rewritten only when the header is present and the destination parses
            // as an absolute URI, so relative URLs pass through unchanged.
            if (!String.IsNullOrEmpty(l_scheme) && Uri.TryCreate(a_destinationUrl, UriKind.Absolute, out l_uri))
            {
                // Both the destination and the header must be plain http or https, so other
                // schemes such as ftp are never rewritten.
                if ((l_uri.Scheme == Uri.UriSchemeHttp || l_uri.Scheme == Uri.UriSchemeHttps)
                    && (String.Equals(l_scheme, Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase)
                        || String.Equals(l_scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase)))
                {
                    a_destinationUrl = l_scheme.ToLowerInvariant() + l_uri.AbsoluteUri.Substring(l_uri.Scheme.Length);
                }
            }
            BuildPage(a_destinationUrl, a_dataToSend, a_context);
        }
    }
}
