/*
 * A postback link button that removes one repeating element, sending the command name "DEL".
 * During PreRenderComplete it takes visibility from the panel and runs the base enable rule. It
 * then attaches a client dialog: an information box when the element cannot be removed, or a
 * confirmation box when deletion needs confirming. The confirmation's OK function is registered as
 * page script. Caption, tooltip and extra classes are evaluated against the element's portlet
 * rather than the list.
 */
using System;
using System.Text;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.ControlInterfaces;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Forms.Extensions;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using Lang = RentaRel.BusinessPlatform.Application.Contracts.Localization;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.Web;
using System.Linq;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.ListControls.Buttons
{
  public class DeleteButton : CustomPostBackButton<RecurrentElementPanel>
  {
    private const string JS_MARK_DIRTY = "MarkDirty();";

    internal int TopMargin { get; set; }

    public DeleteButton(RecurrentElementPanel panel)
      : base(panel)
    {
      CommandName = "DEL";
      EnableViewState = false;
      // The top margin is only stored here.
      TopMargin = panel.MyList.DeleteButtonTopMargin;
      IconId = panel.MyList.DeleteButtonImageId;
    }

    protected override void SetDefaultClasses()
    {
      StylesHelper.CorrectControlStyle(this, DefaultClasses, typeof(FieldButtonDefinition));
    }

    private void GenerateJsForDeleteButton(bool a_withConfirmation)
    {
      // A hidden button gets no dialog, no script and no mark-dirty attribute.
      if (!Visible)
      {
        return;
      }

      // CanRemove is computed at the end of the panel's PreRender, which completes before this
      // PreRenderComplete handler runs.
      if (!Panel.CanRemove)
      {
        var dialog = new DialogBoxControl
        {
          Type = DialogType.Information,
          Text = Panel.MyList.UnableToRemoveElementMessage.GetValueOrDefault(Panel.MyList, Lang.Get(RentaRel.BusinessPlatform.Core.VersionServer.Predefined.System.Loc.ConditionToRemoveElementWasNotMet)),
          Title = Lang.Get(RentaRel.BusinessPlatform.Core.VersionServer.Predefined.System.Loc.UnableToRemoveElement),
          UsePostBack = false,
          ElementID = ClientID
        };
        Controls.Add(dialog);
      }
      else if (Enabled & a_withConfirmation)
      {
        var dialog = new DialogBoxControl
        {
          Type = DialogType.Standard,
          Text = Panel.MyList.DeleteConfirmationText.GetValueOrDefault(Panel.MyList, Lang.Get(RentaRel.BusinessPlatform.Core.VersionServer.Predefined.System.Loc.AreYouSureYouWantToRemoveTheElement)),
          UsePostBack = false
        };
        Controls.Add(dialog);
        dialog.ElementID = ClientID;
        dialog.Title = Panel.MyList.DeleteConfirmationDialogTitle.GetValueOrDefault(Panel.MyList, Lang.Get(RentaRel.BusinessPlatform.Core.VersionServer.Predefined.System.Loc.ConfirmationOfTheOperation));

        // Matches the function name produced by GenerateScript, so OK runs that script.
        dialog.OKFunctionName = "MarkDirtyAndClick" + ClientID;
        JsArgumentsHelper.AddSimpleJs(Page, GenerateScript());
      }
      Attributes.Add(FormControlUtility.MarkDirtyAttributeKey, FormControlUtility.MarkDirtylAttributeValue);
    }

    protected override void Page_PreRenderComplete(object sender, EventArgs e)
    {
      // Visible is set first so the base handler and the script generation below both see the
      // panel's choice.
      Visible = Panel.ShowDeleteButton;
      base.Page_PreRenderComplete(sender, e);
      GenerateJsForDeleteButton(Panel.MyList.DeleteWithConfirmation);

      if (!Panel.MyList.DeleteButtonStyles.IsNullOrEmpty())
      {
        // Unlike AddButton, the styles formula is evaluated against this element's portlet, so
        // each row can differ.
        CssClass = string.Join(" ", CssClass.Split(' ').Union(Panel.MyList.DeleteButtonStyles.GetValue(Panel.MyRecurrentElement).Split(',')));
      }
    }

    protected override void Render(HtmlTextWriter a_writer)
    {
      Panel.MyRecurrentElement.ComputeWithCurrentControl(Panel.MyRecurrentElement.Configuration, () =>
      {
        ViewState["Text"] = Panel.MyList.DeleteButtonCaption.GetValueOrDefault(Panel.MyRecurrentElement);
        ToolTip = Panel.MyList.DeleteButtonTooltip.GetValueOrDefault(Panel.MyRecurrentElement);
      });
      base.Render(a_writer);
    }

    /// <summary>
    /// For ClientID "x_d" this yields "function MarkDirtyAndClickx_d(){" followed by a newline,
    /// "MarkDirty();document.location = document.getElementById('x_d').href;}" and a final newline.
    /// The function marks the form dirty, then follows the link's own href.
    /// </summary>
    private string GenerateScript()
    {
      return new StringBuilder()
        .AppendFormat("function MarkDirtyAndClick{0}(){{\n", ClientID).Append(JS_MARK_DIRTY)
        .AppendFormat("document.location = document.getElementById('{0}').href;", ClientID).Append("}\n").ToString();
    }
  }
}
