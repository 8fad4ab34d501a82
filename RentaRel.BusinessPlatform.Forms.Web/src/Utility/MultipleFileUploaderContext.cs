/*
 * Holds the context of a multiple-file upload: an element id, two path strings and a structure
 * version. It is rebuilt from a comma-separated string kept in the session under a context id.
 * ToString writes the same four fields in the order the constructor reads them back, escaping
 * commas inside the paths.
 */
using RentaRel.VersionServer;
using System;
using System.Web;

namespace RentaRel.BusinessPlatform.Forms.Web.Utility
{
    public class MultipleFileUploaderContext
    {
        public int ElementId { set; get; }
        public string PathToFile { set; get; }
        public string PathToFilename { set; get; }
        public VersionId StructureVersion { set; get; }

        public MultipleFileUploaderContext()
        {
        }

        /// <summary>
        /// The session entry must exist and split into at least four fields; Int32.Parse and
        /// Guid.Parse throw on malformed text.
        /// </summary>
        public MultipleFileUploaderContext(string a_contextId)
        {
            var tmp = HttpContext.Current.Session[a_contextId].ToString().Split(',');
            ElementId = Int32.Parse(tmp[3]);
            PathToFile = UnescapeField(tmp[1]);
            PathToFilename = UnescapeField(tmp[2]);
            // Only the part before the first ':' of the first field is parsed as the Guid.
            var tmp2 = tmp[0].Split(':');
            StructureVersion = new VersionId { Id = Guid.Parse(tmp2[0]) };
        }

        public override string ToString()
        {
            return string.Format("{0},{1},{2},{3}", StructureVersion, EscapeField(PathToFile), EscapeField(PathToFilename), ElementId);
        }

        private static string EscapeField(string a_value)
        {
            // Percent signs are escaped before commas so the two replacements stay reversible, for
            // example "a,b%" becomes "a%2Cb%25"; null stays null and prints as empty in ToString.
            return a_value == null ? null : a_value.Replace("%", "%25").Replace(",", "%2C");
        }

        private static string UnescapeField(string a_value)
        {
            // Undoes EscapeField in the reverse order, turning "a%2Cb%25" back into "a,b%".
            return a_value.Replace("%2C", ",").Replace("%25", "%");
        }
    }
}
