/*
 * The closing panel of a repeating list. It owns the list's AddButton and, during OnInit, places
 * it in the list header tools, the footer or the first portlet, depending on AddButtonLocation. In
 * AutoExtend mode its PreRender collapses every sub-form except the last added or last existing
 * element. When rendering, it removes the add button when the list should not show it. It is
 * rendered only when the list is not read-only.
 */
using System;
using System.Linq;
using RentaRel.BusinessPlatform.Forms.Web.Bootstrap;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Forms.Web.UtilControls.ListControls.Buttons;
using RentaRel.BusinessPlatform.Forms.Enums;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using System.Web.UI;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.ListControls
{
  public class RecurrentElementClosingPanel : RecurrentElementBasePanel, INamingContainer, IShouldBeRendered
  {
    private WebHorizontalListControl _list;

    public AddButton AddButton { get; }

    public string ClientId => AddButton.ClientID;

    public bool ShouldBeRendered => MyList.Mode != ListMode.ReadOnly;

    public RecurrentElementClosingPanel(WebHorizontalListControl a_list) : base(a_list)
    {
      Visible = false;
      CssClass = "a-closing-panel";
      ShouldRenderTags = true;
      // The panel itself is visible only for BottomStatic.
      Visible = a_list.AddButtonLocation == AddButtonLocations.BottomStatic;
      ID = "closingPanel";
      AddButton = new AddButton(this);
      // AddButton is built from the panel's base list reference, so it does not depend on _list
      // being assigned first.
      _list = a_list;
    }

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      switch (_list.AddButtonLocation)
      {
        case AddButtonLocations.Header:
          // In Header mode the button is placed only when the list has a header; otherwise it
          // stays unplaced.
          if (MyList.HeaderControl != null)
          {
            MyList.ToolsPanel.Controls.Add(AddButton);
          }
          break;

        case AddButtonLocations.BottomStatic:
          MyList.FooterControl.Controls.Add(AddButton);
          break;

        case AddButtonLocations.Right:
          // In Right mode the button goes into the first portlet of the first content panel, and
          // that portlet gets the tools-column class; with no portlet, the button is not placed.
          var firstPortlet = MyList.ContentTable
            .FirstPanel
            .Controls
            .OfType<WebPortlet>()
            .FirstOrDefault();
          if (firstPortlet != null)
          {
            firstPortlet.CssClass += " portlet-tools-column";
            firstPortlet.MainPanel.Controls.Add(AddButton);
          }
          break;
      }
    }

    protected override void OnPreRender(EventArgs e)
    {
      if (MyList.Mode == ListMode.AutoExtend)
      {
        // Applies on the first display or right after an add; other postbacks keep the user's
        // expanded state.
        if (MyList.Form.FirstTime.GetValueOrDefault() || MyList.LastAddedPanel != null)
        {
          var existingSubForms = MyList.ContentTable.Panels
            .OfType<RecurrentElementPanel>()
            .Where(x => x.SubForm?.SubFormControl != null)
            .ToList();
          // For example, after adding a third element only that element's sub-form stays expanded;
          // on a first display the last element with a sub-form does.
          var targetPanel = MyList.LastAddedPanel ?? existingSubForms.LastOrDefault();
          existingSubForms.ForEach(x =>
          {
            x.SubForm.ShoudBeCollapsed = true;
            x.SubForm.SubFormControl.ShoudBeCollapsed = true;
          });
          if (targetPanel?.SubForm?.SubFormControl != null)
          {
            targetPanel.SubForm.ShoudBeCollapsed = false;
            targetPanel.SubForm.SubFormControl.ShoudBeCollapsed = false;
          }
        }
      }

      base.OnPreRender(e);
    }

    protected override void Render(HtmlTextWriter writer)
    {
      if (!_list.ComputedShowAddButton)
      {
        // The button is taken out of whichever container OnInit placed it in.
        AddButton.Parent?.Controls.Remove(AddButton);
      }
      base.Render(writer);
    }

  }
}
