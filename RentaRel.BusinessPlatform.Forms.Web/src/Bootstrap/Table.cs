/*
 * Form layout container whose main class is "form-horizontal". Each Row added to Rows gets its
 * Table back-reference set through SetupChildControl before it joins the control tree.
 */
using System.Web;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Forms.Web.UtilControls;

namespace RentaRel.BusinessPlatform.Forms.Web.Bootstrap
{
    public class Table : ControlWithChildren<Row>, INamingContainer
    {
        public BootstrapList<Row> Rows => Children;
        public string CssClass { get; set; }
        public override string MainClass { get { return "form-horizontal"; } }

        protected override void SetupChildControl(Row childControl)
        {
            childControl.Table = this;
        }
    }
}
