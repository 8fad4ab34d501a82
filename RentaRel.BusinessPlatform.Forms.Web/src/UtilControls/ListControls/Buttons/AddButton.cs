/*
 * A postback link button that adds an element to a repeating list, sending the command name "ADD".
 * Extra CSS classes from the list are merged in during PreRenderComplete. Render is skipped when
 * the list hides its add button. Otherwise Render narrows Enabled and picks caption and tooltip by
 * evaluating the list's settings inside ComputeWithCurrentControl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.Extensions;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.ListControls.Buttons
{
  public class AddButton : CustomPostBackButton<RecurrentElementBasePanel>
  {
    public AddButton(RecurrentElementBasePanel panel)
      : base(panel)
    {
      CommandName = "ADD";
      // Marks the form dirty when clicked, like the delete button.
      Attributes.Add(FormControlUtility.MarkDirtyAttributeKey, FormControlUtility.MarkDirtylAttributeValue);
      IconId = panel.MyList.AddButtonImageId;
    }

    protected override void SetDefaultClasses()
    {
      StylesHelper.CorrectControlStyle(this, DefaultClasses, typeof(FieldButtonDefinition));
    }

    /// <summary>
    /// This override replaces the base handler, so the base hiding of the parent and the read-only
    /// Enabled rule are not applied to this button.
    /// </summary>
    protected override void Page_PreRenderComplete(object sender, EventArgs e)
    {
      if (!Panel.MyList.AddButtonStyles.IsNullOrEmpty())
      {
        // Union drops duplicates while keeping order: CssClass "btn a" with styles "a,b" gives
        // "btn a b".
        CssClass = string.Join(" ", CssClass.Split(' ').Union((Panel.MyList.AddButtonStyles.GetValue(Panel.MyList)).Split(',')));
      }
    }

    protected override void Render(HtmlTextWriter a_writer)
    {
      if (!Panel.MyList.ComputedShowAddButton)
      {
        return;
      }

      if (Panel.MyList.Mode == ListMode.ReadOnly)
      {
        // In read-only list mode a click is kept from propagating through
        // tabStrip.StopPropagation.
        Attributes["onclick"] = "tabStrip.StopPropagation(event)";
      }

      var shouldBeEnabled = ShouldBeEnabled();
      // The non-short-circuit & keeps Enabled false if it was already false.
      Enabled = Enabled & shouldBeEnabled;

      Panel.MyList.ComputeWithCurrentControl(Panel.MyList.Configuration, () =>
      {
        // Text is written straight into ViewState["Text"].
        ViewState["Text"] = Panel.MyList.AddButtonCaption.GetValueOrDefault(Panel.MyList);
        // The tooltip is chosen in priority order: for a new, unsaved displayed element the
        // save-first resource; if the button is not enabled the one-element resource; otherwise
        // the list's configured tooltip.
        ToolTip =
          Panel.MyList.Form.IsDisplayedElementNew ?
            FormsWeb.ZapiszElementByMocDodawacElementyListy :
            !shouldBeEnabled ?
              FormsWeb.ListaJestJednoElementowaNieMoznaDodacKolejnegoElementu :
              Panel.MyList.AddButtonTooltip.GetValueOrDefault(Panel.MyList);

      });
      base.Render(a_writer);
    }


    private bool ShouldBeEnabled()
    {
      // With IsListOne2One returning false, this is true for any ListLength.
      return !IsListOne2One() || Panel.MyList.ListLength < 1;
    }

    public override bool ShowButton
    {
      get { return this.Panel.MyList.ComputedShowAddButton; }
    }

    private bool IsListOne2One()
    {
      return false;
    }
  }
}
