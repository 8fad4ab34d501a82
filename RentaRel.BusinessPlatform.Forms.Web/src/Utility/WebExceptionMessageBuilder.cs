/*
 * Adds form location details to an exception message. The details are the form version id and the
 * subform id, when the control is a WebBaseControl, plus the chain of container names from the
 * control up to its root. Each detail is added to a StringDictionary, and the dictionary is
 * printed as one "[key: value]" line per entry below the original message.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using RentaRel.BusinessPlatform.Forms;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Exceptions;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;

namespace RentaRel.BusinessPlatform.Forms.Web.Utility
{
    public class WebExceptionMessageBuilder : IExceptionMessageBuilder
    {
        public string BuildUpMessage(string a_orginalMessage, IBaseControl a_control)
        {
            var structure = new StringDictionary();

            var sb = new StringBuilder();
            
            // A null control gets the "unknown" resource text in place of a container path.
            if (a_control == null)
            {
                sb.Append(FormsWeb.Nieznany);
            }
            else
            {
                var control = a_control as WebBaseControl;
                if (control != null)
                {
                    structure.Add(FormsWeb.FormId,
                        control.Form != null && control.Form.FormVersion != null ? control.Form.FormVersion.Id.ToString() : FormsWeb.None);
                    structure.Add(FormsWeb.SubformId,
                        control.ParentSubForm != null && control.ParentSubForm.ComputedSubFormId != null ? control.ParentSubForm.ComputedSubFormId.ToString() : FormsWeb.None);
                }

                // Builds the path from the control outward, for example "Field->Panel->Form". A
                // control that is not a WebBaseControl gives an empty path.
                for (var c = control; c != null; c = c.ParentContainer)
                {
                    sb.Append(c.Name);
                    if (c.ParentContainer != null)
                    {
                        sb.Append("->");
                    }
                    else
                    {
                        sb.AppendLine();
                    }
                }
            }

            // Removes the line break that was appended after the root container's name.
            structure.Add(FormsWeb.ElementFormularza, sb.ToString().TrimEnd('\n', '\r'));
            
            // StringDictionary stores its keys in lower case, so the labels appear lower-cased in
            // the output.
            var details = structure.Keys.Cast<string>().Select(e => $"[{e}: {structure[e]}]");
            var sDetails = string.Join(Environment.NewLine, details);
            
            return $"{a_orginalMessage}{Environment.NewLine}{sDetails}";
        }

    }
}
