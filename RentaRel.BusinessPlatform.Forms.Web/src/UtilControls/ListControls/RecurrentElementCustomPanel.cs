/*
 * A repeating-list panel that adds nothing to RecurrentElementBasePanel.
 */
using RentaRel.BusinessPlatform.Forms.Web.FormControls;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.ListControls
{
  public class RecurrentElementCustomPanel : RecurrentElementBasePanel
  {
    public RecurrentElementCustomPanel(WebHorizontalListControl list) : base(list)
    {
    }
  }
}
