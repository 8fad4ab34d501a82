/*
 * Registers on a control's page the script and style files that attributes on its class declare,
 * inherited ones included: scripts through the client script manager, style sheets as header
 * links.
 */
using System.Reflection;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using RentaRel.Framework.Web.Core.WebControls;

namespace RentaRel.Framework.Web.Utility
{
  /// <summary>
  /// Registers on the page the script and style files a control's class declares with
  /// <see cref="JSFileAttribute"/> and <see cref="CSSFileAttribute"/> (its own and its base classes').
  /// </summary>
  public static class ControlUtility
  {
    public static void RegisterClientScript(Control a_control)
    {
      foreach (var attribute in a_control.GetType().GetCustomAttributes<JSFileAttribute>(true))
      {
        foreach (var item in attribute.Path)
        {
          // Each include is keyed by its path under one type, so a file that several controls
          // declare is included once.
          a_control.Page.ClientScript.RegisterClientScriptInclude(typeof(ControlUtility), item.Path, a_control.ResolveUrl(item.ToString()));
        }
      }
    }

    public static void RegisterCss(Control a_control)
    {
      var header = a_control.Page.Header;
      foreach (var attribute in a_control.GetType().GetCustomAttributes<CSSFileAttribute>(true))
      {
        foreach (var item in attribute.Path)
        {
          // The id comes from the path's hash, and an id already in the header is skipped, so
          // repeated calls add each sheet once; a page without a head control gets none.
          var id = "css_" + item.Path.GetHashCode().ToString("X");
          if (header == null || header.FindControl(id) != null)
          {
            continue;
          }
          var link = new HtmlLink { ID = id, Href = a_control.ResolveUrl(item.ToString()) };
          link.Attributes["rel"] = "stylesheet";
          link.Attributes["type"] = "text/css";
          header.Controls.Add(link);
        }
      }
    }
  }
}
