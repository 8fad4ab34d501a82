/*
 * Holds a FormViewer reference set through Initialize; the control adds no rendering or behavior
 * of its own beyond the WebControl base.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Forms.Web;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls
{
    internal class FormExtensionControl : WebControl
    {
        internal FormViewer FormViewer { get; set; }

        internal void Initialize(FormViewer a_form)
        {
            this.FormViewer = a_form;
        }
    }
}
