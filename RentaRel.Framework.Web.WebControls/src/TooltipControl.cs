/*
 * Puts a tooltip on another page element by script: at pre-render a startup script sets that
 * element's title, and the control itself renders no markup.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// Hint shown over the element TargetClientID: its title and text become the element's tooltip.
  /// </summary>
  public class TooltipControl : WebControl
  {
    public string TargetClientID { get; set; }
    public string Title { get; set; }
    public string Text { get; set; }

    protected override void OnPreRender(System.EventArgs e)
    {
      base.OnPreRender(e);
      // Title and Text are joined by a line break and trimmed, so an empty Title leaves just Text.
      var script = string.Format("(function(){{var el=document.getElementById('{0}');if(el)el.title='{1}';}})();",
        TargetClientID, HttpUtility.JavaScriptStringEncode((Title + "\n" + Text).Trim()));
      Page.ClientScript.RegisterStartupScript(typeof(TooltipControl), ClientID, script, true);
    }

    protected override void Render(HtmlTextWriter writer)
    {
    }
  }
}
