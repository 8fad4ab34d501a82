/*
 * Reads and writes HTML data attributes on an AttributeCollection from camel-case names, mapping
 * them to hyphenated lower-case keys.
 */
using System;
using System.Text.RegularExpressions;
using System.Web.UI.HtmlControls;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;

namespace RentaRel.BusinessPlatform.Common.Web
{
    public static class Extensions
    {
        public static void Data(this AttributeCollection collection, string name, string value)
        {
            string key;
            // A null or empty name is ignored silently rather than throwing.
            if (!TryGetKey(name, out key)) return;

            // Each data attribute may be set only once; a second write throws instead of
            // overwriting.
            if (collection[key] != null)
                throw new Exception("Attribute \"" + key + "\" is already set.");

            collection[key] = HttpUtility.HtmlAttributeEncode(value);
        }

        public static string Data(this AttributeCollection collection, string name)
        {
            string key;
            return TryGetKey(name, out key) ? collection[key] : null;
        }

        private static bool TryGetKey(string name, out string key)
        {
            if (string.IsNullOrEmpty(name))
            {
                key = null;
                return false;
            }

            // Puts a hyphen before each capital that follows another character: userId becomes
            // user-id, then data-user-id; dataUserId already has the prefix and keeps only one.
            name = Regex.Replace(name, "(.)([A-Z])", "$1-$2", RegexOptions.Singleline).ToLower();
            key = name.StartsWith("data-") ? name : "data-" + name;
            return true;
        }
    }
}
