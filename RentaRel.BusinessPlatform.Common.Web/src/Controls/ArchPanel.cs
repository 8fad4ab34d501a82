/*
 * A Panel whose own begin and end tags are written only when RenderTags is true, while its child
 * content still renders; RenderTags starts false and changes only through SetRenderTags.
 */
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.BusinessPlatform.Common.Web.Controls
{
    public class ArchPanel: Panel
    {
        public bool RenderTags { get; private set; }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            if (RenderTags)
            {
                base.RenderBeginTag(writer);
            }
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            if (RenderTags)
            {
                base.RenderEndTag(writer);
            }
        }

        /// <summary>
        /// Controls that are not ArchPanel are skipped, and an empty list changes nothing.
        /// </summary>
        public static void SetRenderTags(bool renderTags, params Control[] controls)
        {
            foreach (var panel in controls.OfType<ArchPanel>())
            {
                panel.RenderTags = renderTags;
            }
        }
    }
}
