/*
 * Base for Bootstrap wrappers that render as a div. The div's class attribute is built from
 * CssClasses, which OnInit seeds with the subclass's MainClass. The opening and closing tags are
 * written only when the effective flag is true. A value assigned through ShouldRenderTags wins;
 * otherwise the subclass-set ShouldRenderTagsProtected applies. When tags are suppressed, inline
 * styles set on the wrapper are copied to its first WebControl child, so they still reach the
 * page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace RentaRel.BusinessPlatform.Forms.Web.Bootstrap
{
    public abstract class BootstrapControl : HtmlGenericControl
    {
        /// <summary>
        /// Stays null until ShouldRenderTags is assigned. A non-null value overrides
        /// ShouldRenderTagsProtected in Render, RenderBeginTag and RenderEndTag.
        /// </summary>
        private bool? _shouldRenderTagsForced;

        public abstract string MainClass { get; }

        protected bool ShouldRenderTagsProtected { get; set; }

        public bool ShouldRenderTags
        {
            get { return _shouldRenderTagsForced.GetValueOrDefault(); }
            set { _shouldRenderTagsForced = value; }
        }

        public ICollection<string> CssClasses { get; } = new List<string>();

        protected BootstrapControl() : base("div")
        {
        }

        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            CssClasses.Add(MainClass);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Null and empty entries are skipped, so {"col-md-6", "", "x"} becomes "col-md-6 x"
            // with no stray spaces.
            Attributes["class"] = string.Join(" ", CssClasses.Where(x => !string.IsNullOrEmpty(x)));

            if (Style.Count > 0 && !(_shouldRenderTagsForced ?? ShouldRenderTagsProtected))
            {
                var firstControl = Controls.OfType<WebControl>().FirstOrDefault();
                if (firstControl != null)
                {
                    foreach (string key in Style.Keys.OfType<string>())
                    {
                        firstControl.Style[key] = Style[key];
                    }
                }
            }

            base.Render(writer);
        }

        protected override void RenderBeginTag(HtmlTextWriter writer)
        {
            if (_shouldRenderTagsForced ?? ShouldRenderTagsProtected)
            {
                base.RenderBeginTag(writer);
            }
        }

        protected override void RenderEndTag(HtmlTextWriter writer)
        {
            if (_shouldRenderTagsForced ?? ShouldRenderTagsProtected)
            {
                base.RenderEndTag(writer);
            }
        }
    }
}
