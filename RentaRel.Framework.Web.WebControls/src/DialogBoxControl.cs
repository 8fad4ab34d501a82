using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web.Core.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// Confirmation asked before the element ElementID (the client id of a button) acts: a click shows Text and
  /// goes on (posts back, when UsePostBack) only when the user confirms.
  /// </summary>
  public class DialogBoxControl : WebControl
  {
    public string ElementID { get; set; }
    public bool UsePostBack { get; set; }
    public string Title { get; set; }
    public string Text { get; set; }
    public string OKText { get; set; }
    public string CancelText { get; set; }
    public eDialogType Type { get; set; }
    public int BoxHeight { get; set; }
    public int BoxWidth { get; set; }
    public bool Draggable { get; set; }
    public bool Resizable { get; set; }

    protected override void OnPreRender(System.EventArgs e)
    {
      base.OnPreRender(e);
      if (string.IsNullOrEmpty(ElementID))
      {
        return;
      }
      var script = string.Format(
        "(function(){{var el=document.getElementById('{0}');if(el)el.addEventListener('click',function(ev){{if(!confirm('{1}')||!{2})ev.preventDefault();}});}})();",
        ElementID, HttpUtility.JavaScriptStringEncode((Title + "\n\n" + Text).Trim()), UsePostBack ? "true" : "false");
      Page.ClientScript.RegisterStartupScript(typeof(DialogBoxControl), ClientID, script, true);
    }

    protected override void Render(HtmlTextWriter writer)
    {
    }
  }
}
