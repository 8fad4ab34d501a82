/*
 * Grid row holding Cell children. Outside any IWithoutRow ancestor, it writes nothing if it has no
 * cells or if every IShouldBeRendered control in its cells declines to render. Otherwise it
 * renders its own div with just the "row" class, or with no class when RenderWithoutRowClass is
 * set. Inside an IWithoutRow ancestor it keeps the base behaviour, so its tags are omitted unless
 * forced through ShouldRenderTags.
 */
using System.Linq;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Forms.Web.UtilControls;

namespace RentaRel.BusinessPlatform.Forms.Web.Bootstrap
{
    public class Row : ControlWithChildren<Cell>, INamingContainer
    {
        public override string MainClass { get; } = StylesHelper.GetStyleFor(StylesHelper.DefaultClasses.Row);
        public Table Table
        {
            get;
            internal set;
        }
        public bool RenderWithoutRowClass { get; set; }

        public BootstrapList<Cell> Cells => Children;

        private WebMainForm _mainForm;

        /// <summary>
        /// Climbs from the parent to the nearest WebBaseControl ancestor, or to the topmost
        /// control, and caches that control's Form on first access.
        /// </summary>
        public WebMainForm MainForm
        {
            get
            {
                if (_mainForm == null)
                {
                    var parent = Parent;
                    while (parent.Parent != null && !(parent is WebBaseControl))
                        parent = parent.Parent;
                    _mainForm = (parent as WebBaseControl)?.Form;
                }
                return _mainForm;
            }
        }

        private static bool IsInWithoutRow(Control control)
        {
            if (control == null)
            {
                return false;
            }
            
            // Checks this control and then each ancestor in turn; reaching a null parent ends the
            // search with false.
            return control is IWithoutRow || IsInWithoutRow(control.Parent);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!IsInWithoutRow(this))
            {
                if (!Cells.Any())
                {
                    return;
                }

                // Cells without any IShouldBeRendered control impose no condition. Only when such
                // controls exist must at least one of them agree to render.
                var controlsInCells = Cells.SelectMany(c => c.Controls.OfType<IShouldBeRendered>()).ToArray();
                if (controlsInCells.Any())
                {
                    if (!controlsInCells.Any(x => x.ShouldBeRendered))
                    {
                        return;
                    }
                }
                ShouldRenderTagsProtected = true;
                // Clearing drops the MainClass added in OnInit, so the row carries "row" or no
                // class at all.
                CssClasses.Clear();
                if (!RenderWithoutRowClass)
                {
                    CssClasses.Add("row");
                }
            }

            base.Render(writer);
        }
    }
}
