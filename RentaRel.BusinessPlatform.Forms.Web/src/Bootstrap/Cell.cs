/*
 * Bootstrap grid column. MainClass yields "col-md-{ColumnSpan}", plus "offset-md-{Offset}" when
 * Offset is positive, so a span of 4 with offset 2 gives "col-md-4 offset-md-2" and an offset of 0
 * gives "col-md-4".
 */
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Forms.Web.UtilControls.ListControls;

namespace RentaRel.BusinessPlatform.Forms.Web.Bootstrap
{
    public class Cell : BootstrapControl
    {

        public int ColumnSpan { get; set; } = 12;
        public int Offset { get; set; }
        public string ControlType { get; set; }

        public override string MainClass
        {
            get
            {
                if (Offset <= 0)
                    return $"col-md-{ColumnSpan}";
                else
                    return $"col-md-{ColumnSpan} offset-md-{Offset}";
            }
        }

        public string CssClass { get; set; }

        public Unit Width { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            // With exactly one child, the cell writes its own div only when that child is a
            // WebBaseControl asking for a wrap panel. Otherwise the column classes are prepended
            // to the child's CssClass, so the child itself acts as the column.
            if (Controls.Count == 1)
            {
                var control = Controls.OfType<WebBaseControl>().SingleOrDefault();
                ShouldRenderTagsProtected = control?.AddWrapPanel ?? false;
                if (Controls[0] is RecurrentElementPanel recurrentElementPanel)
                {
                    recurrentElementPanel.CssClass = MainClass + " " + recurrentElementPanel.CssClass;
                }
                else if (control != null && !control.AddWrapPanel)
                {
                    control.CssClass = MainClass + " " + control.CssClass;
                }
            }

            base.Render(writer);
        }
    }
}
