/*
 * Builds a one-line jQuery statement: the constructor seeds the element selector, or the widget's
 * wrapper when an init function is given, AddPart appends non-empty calls, and ToString joins
 * them.
 */
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers {
    public class JQueryChain {
        private readonly List<string> _chainParts = new List<string>();

        public JQueryChain(string controlId, string controlInitFunction) {
            _chainParts.Add(!string.IsNullOrEmpty(controlInitFunction) ? "$('#" + controlId + "').data('" + controlInitFunction + "').wrapper" : "$('#" + controlId + "')");
        }

        public void AddPart(string part) {
            if (!string.IsNullOrEmpty(part)) {
                _chainParts.Add(part);
            }
        }

        public override string ToString() {
            // A chain holding only its seed has no call, so nothing is emitted; for example, id
            // "g1" plus "hide()" gives $('#g1').hide();.
            return _chainParts.Count <= 1 ? string.Empty : string.Join(".", _chainParts.Where(x => !string.IsNullOrEmpty(x))) + ";";
        }
    }
}
