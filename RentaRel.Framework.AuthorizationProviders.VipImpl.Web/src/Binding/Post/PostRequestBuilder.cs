using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using HttpContext = System.Web.HttpContext;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Binding.Post
{
    using Environment = System.Environment;

    /// <summary>
    /// Klient używający logowania POST, uzyskuje KeyValuePair'y do przesłania i daje je w konstruktorze.
    /// Buduje formatkę i wysyła do docelowego adresu. 
    /// PostBindingBuilder wywołuje Send i Logowanie przechodzi czysto.
    /// </summary>
    public class PostRequestBuilder
    {
        /// <summary>
        /// Builds a self-submitting page whose form posts every pair to the destination URL as a
        /// hidden field; nothing is written until ProcessRequest runs it.
        /// </summary>
        private Page GetPage(string a_destinationUrl, IEnumerable<KeyValuePair<string, string>> a_dataToSend)
        {
            // Crate a new page with EnableViewState and EnableViewStateMac set to false
            var requestPage = new Page
                {
                    EnableViewState = false,
                    EnableViewStateMac = false
                };

            // XML declaration and XHTML 1.1 doctype go first so the browser reads the rest as
            // XHTML; order of these literals is the markup order.
            requestPage.Controls.Add(new LiteralControl("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine));
            requestPage.Controls.Add(new LiteralControl(@"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.1//EN"" ""http://www.w3.org/TR/xhtml11/DTD/xhtml11.dtd"">

<html xmlns=""http://www.w3.org/1999/xhtml"" xml:lang=""en"">" + Environment.NewLine));

            // Page title shown to the user while the form is posting.
            var head = new HtmlHead {Title = "Trwa łączenie ..."};
            requestPage.Controls.Add(head);
            // The onload handler submits the first form on the page, so there must be exactly one
            // form and no other forms before it.
            requestPage.Controls.Add(new LiteralControl(Environment.NewLine + @"<body onload=""document.forms[0].submit()"">" + Environment.NewLine));
            requestPage.Controls.Add(new LiteralControl(
                "<noscript><p><strong>Note:</strong> Since your browser does not support JavaScript, you must press the Continue button once to proceed.</p></noscript>"));
            // The URL is put into the action attribute as given, without encoding, so it must not
            // contain a double quote.
            requestPage.Controls.Add(new LiteralControl("<form action=\"" + a_destinationUrl + "\" method=\"post\"><div>"));

            // Each key becomes both the ID and the name of a hidden field, so keys should be
            // unique; an empty sequence posts a form with no fields.
            foreach (var kvp in a_dataToSend)
            {
                //Create and add HTML literal controls to the form that represent the KeyValuePair
                var input = new HtmlInputHidden
                    {
                        ID = kvp.Key,
                        Name = kvp.Key,
                        Value = kvp.Value
                    };
                requestPage.Controls.Add(input);
            }

            // Without JavaScript the onload submit never fires, so this button lets the user post
            // the form by hand.
            requestPage.Controls.Add(new LiteralControl("<noscript><div><input type=\"submit\" value=\"Continue\"/></div></noscript>"));
            requestPage.Controls.Add(new LiteralControl("</div></form>"));
            requestPage.Controls.Add(new LiteralControl(Environment.NewLine + "</body>" + Environment.NewLine + "</html>"));

            return requestPage;
        }

        #region Public methods

        /// <summary>
        /// Creates the request form, and posts it to the destination URL.
        /// </summary>
        /// <param name="a_destinationUrl">The destination URL.</param>
        /// <param name="a_dataToSend">The data to send.</param>
        /// <param name="a_context">The HTTP context.</param>
        public void Send(string a_destinationUrl, IEnumerable<KeyValuePair<string, string>> a_dataToSend, HttpContext a_context)
        {
            // The page is built fresh per call and renders straight into the given context's
            // response.
            Page requestPage = GetPage(a_destinationUrl, a_dataToSend);
            requestPage.ProcessRequest(a_context);
        }

        #endregion
    }
}
