/*
 * Renders the close and open handlers as a comma-separated fragment of an object literal, wrapping
 * each script in function(e). Unset handlers are left out, and if both are unset the result is an
 * empty string.
 */
using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
    public class KendoWindowEvents
    {
        public string Close { get; set; }

        public string Open { get; set; }

        public override string ToString()
        {
            var events = new List<string>();
            events.AddIf(!string.IsNullOrEmpty(Close), @"close: function(e) { " + Close + " }");
            events.AddIf(!string.IsNullOrEmpty(Open), @"open: function(e) { " + Open + " }");
            return string.Join(", ", events);
        }
    }
}
