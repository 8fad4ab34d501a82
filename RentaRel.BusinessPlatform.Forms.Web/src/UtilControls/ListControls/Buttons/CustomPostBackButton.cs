/*
 * Base for list buttons that post back on behalf of a RecurrentElementBasePanel. It routes
 * postback options through the nearest enclosing horizontal list and subscribes to the page's
 * PreRenderComplete. In that handler it hides the button and its parent when ShowButton is false
 * and sets Enabled from the list's read-only mode. Just before rendering it writes the panel's
 * list index and real position into CommandArgument.
 */
using System;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Enums;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Forms.Web.Bootstrap;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.ListControls.Buttons
{
  public abstract class CustomPostBackButton<T> : LinkButtonWithIcon where T : RecurrentElementBasePanel
  {
    protected T Panel { get; }

    protected CustomPostBackButton(T panel)
    {
      Panel = panel;
      EnableViewState = false;
    }

    protected override PostBackOptions GetPostBackOptions()
    {
      // Walks up the parents to the nearest WebHorizontalListControl; without one, the default
      // postback options are used.
      for (var control = Parent; control != null; control = control.Parent)
      {
        if (control is WebHorizontalListControl containingList)
        {
          return containingList.PostBackControl.GetPostBackOptions(this);
        }
      }

      return base.GetPostBackOptions();
    }
    public virtual bool ShowButton => true;


    protected override void OnPreRender(EventArgs e)
    {
      // Subscribed during PreRender so the handler runs after every control's PreRender has
      // finished.
      Page.PreRenderComplete += Page_PreRenderComplete;
      base.OnPreRender(e);
    }

    protected virtual void Page_PreRenderComplete(object sender, EventArgs e)
    {
      if (!ShowButton)
      {
        // The parent is hidden too, so a wrapper holding only this button does not render.
        Parent.Visible = false;
        Visible = false;
      }

      if (ShoudlRender)
      {
        Enabled = (Panel.MyList.ComputedControlReadOnlyMode.Value != ReadOnlyMode.ReadOnly);
      }
    }

    protected override void Render(HtmlTextWriter a_writer)
    {
      SetCommandArguments();
      base.Render(a_writer);
    }

    protected virtual void SetCommandArguments()
    {
      // For example ListIndex 2 and RealPosition 5 give "2,5".
      CommandArgument = $"{Panel.ListIndex},{Panel.RealPosition}";
    }
  }
}
