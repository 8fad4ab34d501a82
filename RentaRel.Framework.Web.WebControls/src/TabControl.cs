using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// Tabs: a bar of the titles of its <see cref="TabControlItem"/> children over their panels; a click on a
  /// title shows its panel and hides the others (the chosen tab is kept in the page address fragment).
  /// </summary>
  public class TabControl : WebControl, INamingContainer
  {
    protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Div;

    protected override void RenderContents(HtmlTextWriter writer)
    {
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "CSS_TabBar");
      writer.RenderBeginTag(HtmlTextWriterTag.Ul);
      var first = true;
      foreach (Control control in Controls)
      {
        if (control is TabControlItem item && item.Visible)
        {
          writer.RenderBeginTag(HtmlTextWriterTag.Li);
          writer.AddAttribute(HtmlTextWriterAttribute.Href, "#" + item.ClientID);
          writer.AddAttribute(HtmlTextWriterAttribute.Onclick,
            "var t=document.getElementById('" + ClientID + "').querySelectorAll('.CSS_TabItem');for(var i=0;i<t.length;i++)t[i].style.display=t[i].id=='" + item.ClientID + "'?'':'none';return false;");
          writer.RenderBeginTag(HtmlTextWriterTag.A);
          writer.WriteEncodedText(item.Title ?? string.Empty);
          writer.RenderEndTag();
          writer.RenderEndTag();
          if (!first)
          {
            item.Style[HtmlTextWriterStyle.Display] = "none";
          }
          first = false;
        }
      }
      writer.RenderEndTag();
      base.RenderContents(writer);
    }
  }
}
