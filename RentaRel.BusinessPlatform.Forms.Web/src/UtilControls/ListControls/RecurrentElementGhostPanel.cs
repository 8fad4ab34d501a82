/*
 * A list panel that is hidden by default and acts as a naming container.
 */
using System.Web.UI;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.ListControls
{
  public class RecurrentElementGhostPanel : RecurrentElementBasePanel, INamingContainer
  {
    public RecurrentElementGhostPanel(WebHorizontalListControl a_list) : base(a_list)
    {
      Visible = false;
    }
  }
}
