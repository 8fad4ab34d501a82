using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// Panel whose content a client script can have refreshed: <see cref="ClientRefreshMethod"/> posts the page
  /// back on behalf of the panel.
  /// </summary>
  public class UpdatePanelControl : Panel
  {
    public string ClientRefreshMethod => "__doPostBack('" + UniqueID + "','')";

    protected override void OnPreRender(System.EventArgs e)
    {
      base.OnPreRender(e);
      Page.ClientScript.GetPostBackEventReference(this, string.Empty);
    }
  }
}
