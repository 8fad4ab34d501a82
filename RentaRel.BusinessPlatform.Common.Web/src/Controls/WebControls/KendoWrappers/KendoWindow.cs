/*
 * Builds the JavaScript object literal of options for a modal Kendo window. Empty settings are
 * left out, the title is JavaScript-escaped, and handlers from Events come last.
 */
using System.Collections.Generic;
using System.Web;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
    public class KendoWindow
    {
        public string Title { get; set; }

        public string Width { get; set; }

        public string Height { get; set; }

        public string Content { get; set; }

        public bool InFrame { get; set; }

        public KendoWindowEvents Events { get; } = new KendoWindowEvents();

        public override string ToString()
        {
            var options = new List<string>();
            // Only the title is escaped; content, width and height are inserted as given.
            options.Add(@"title: ""{0}""", HttpUtility.JavaScriptStringEncode(Title));
            options.Add("content: \"{0}\"", Content);
            options.Add("width: \"{0}\"", Width);
            options.Add("height: \"{0}\"", Height);
            // Always written, for example "iframe: false".
            options.Add("iframe: {0}", InFrame.ToString().ToLower());
            options.Add("modal: true");
            var combinedOptions = new List<string>(options);
            // An empty events string adds nothing. Example: Title "Edit" and Width "400px" give
            // {title: "Edit", width: "400px", iframe: false, modal: true}.
            combinedOptions.Add("{0}", Events.ToString());
            return "{" + string.Join(", ", combinedOptions) + "}";
        }
    }
}
