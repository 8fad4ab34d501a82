/*
 * Renders a div holding a span with the encoded Text and, after it, a full-size iframe showing
 * Url. The iframe's onload script hides the span, so the text shows only until the framed page has
 * loaded.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// A frame showing another page, with a text shown until it has loaded.
  /// </summary>
  public class VFrameControl : WebControl
  {
    public VFrameControl() : base(HtmlTextWriterTag.Div)
    {
    }

    public Uri Url { get; set; }

    public string Text { get; set; } = string.Empty;

    protected override void RenderContents(HtmlTextWriter writer)
    {
      // The span's id is ClientID plus "Text", the same id the onload script looks up, so each
      // instance hides only its own text.
      writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "Text");
      writer.RenderBeginTag(HtmlTextWriterTag.Span);
      writer.WriteEncodedText(Text);
      writer.RenderEndTag();
      // With no Url the frame shows about:blank.
      writer.AddAttribute(HtmlTextWriterAttribute.Src, Url == null ? "about:blank" : Url.ToString());
      writer.AddAttribute("onload", "document.getElementById('" + ClientID + "Text').style.display='none'");
      writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
      writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "100%");
      writer.RenderBeginTag(HtmlTextWriterTag.Iframe);
      writer.RenderEndTag();
    }
  }
}
