/*
 * Defers a literal's text until render time: the delegate is called on every render, and its
 * result becomes the text, or null when there is no delegate.
 */
using System;
using System.Web.UI;

namespace RentaRel.BusinessPlatform.Forms.Web.HtmlControls
{
    public class OnRenderFillLiteralControl : LiteralControl
    {
        private readonly Func<string> _getTitle;

        public OnRenderFillLiteralControl(Func<string> getTitle)
        {
            _getTitle = getTitle;
        }

        protected override void Render(HtmlTextWriter output)
        {
            Text = _getTitle?.Invoke();
            base.Render(output);
        }
    }
}
