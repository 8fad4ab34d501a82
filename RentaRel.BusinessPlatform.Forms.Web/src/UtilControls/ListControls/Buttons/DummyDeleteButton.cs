using System;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.ListControls.Buttons
{
  public class DummyDeleteButton : DeleteButton
  {
    public DummyDeleteButton(RecurrentElementPanel panel) : base(panel)
    {
      CommandName = null;
    }

    protected override void Page_PreRenderComplete(object sender, EventArgs e)
    {
      base.Page_PreRenderComplete(sender, e);
      // Applied after the base logic so the panel's visibility and enable rules are overridden.
      Enabled = false;
      Visible = true;
      Style.Add("visibility", "hidden");
    }
  }
}
