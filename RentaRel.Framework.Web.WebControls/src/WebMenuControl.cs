/*
 * Renders Items as a ul of li elements, each holding a link with the item's text. Below the link,
 * the item's own sub-items are rendered by the same method one level deeper, so the HTML nesting
 * follows the item tree.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// A menu rendered as nested lists of links, one level per item's sub-entries.
  /// </summary>
  public class WebMenuControl : WebControl
  {
    public WebMenuControl() : base(HtmlTextWriterTag.Div)
    {
    }

    public List<WebMenuControlItem> Items { get; } = new List<WebMenuControlItem>();

    protected override void RenderContents(HtmlTextWriter writer)
    {
      RenderItems(writer, Items);
    }

    private void RenderItems(HtmlTextWriter writer, List<WebMenuControlItem> a_items)
    {
      // A list without entries writes no empty ul, so a leaf item gets no nested list and an empty
      // menu renders an empty div.
      if (a_items.Count == 0)
      {
        return;
      }
      writer.RenderBeginTag(HtmlTextWriterTag.Ul);
      foreach (var item in a_items)
      {
        writer.RenderBeginTag(HtmlTextWriterTag.Li);
        // Attributes added before RenderBeginTag go onto the next tag opened, here the a. An item
        // without Url gets a link with no href.
        if (!string.IsNullOrEmpty(item.Url))
        {
          writer.AddAttribute(HtmlTextWriterAttribute.Href, ResolveUrl(item.Url));
        }
        if (!string.IsNullOrEmpty(item.Tooltip))
        {
          writer.AddAttribute(HtmlTextWriterAttribute.Title, item.Tooltip);
        }
        writer.RenderBeginTag(HtmlTextWriterTag.A);
        writer.WriteEncodedText(item.Text ?? string.Empty);
        writer.RenderEndTag();
        // The sub-list is rendered before the li is closed, so it sits inside its parent entry.
        RenderItems(writer, item.Items);
        writer.RenderEndTag();
      }
      writer.RenderEndTag();
    }
  }
}
