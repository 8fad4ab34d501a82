using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace RentaRel.Framework.Web.Utility
{
  /// <summary>
  /// Page helpers for style sheets.
  /// </summary>
  public static class Web2Utility
  {
    /// <summary>
    /// Links the style sheet in the page header (once) and returns its link tag.
    /// </summary>
    public static string RegisterCSS(Control a_control, string a_path)
    {
      var href = a_control.ResolveUrl(a_path);
      var header = a_control.Page?.Header;
      var id = "css_" + a_path.GetHashCode().ToString("X");
      if (header != null && header.FindControl(id) == null)
      {
        var link = new HtmlLink { ID = id, Href = href };
        link.Attributes["rel"] = "stylesheet";
        link.Attributes["type"] = "text/css";
        header.Controls.Add(link);
      }
      return "<link rel=\"stylesheet\" type=\"text/css\" href=\"" + href + "\" />";
    }
  }
}
