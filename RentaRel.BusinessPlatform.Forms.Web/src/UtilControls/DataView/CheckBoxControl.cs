/*
 * A Kendo-based check box that stores a nullable boolean as a plain checked state. When a
 * PostBackHandler is subscribed, Render adds a client change script that posts back with this
 * control's ClientID. ASP.NET then calls RaisePostBackEvent, which raises PostBackHandler.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Guts.CustomEventsFramework;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.DataView
{
  public class CheckBoxControl : KendoCheckBoxControl, IBoolControl, IPostBackEventHandler
  {
    public string AdditionalText { get; set; }

    public string Description { get; set; }

    public string EmptyValueText { get; set; }

    public event EventHandler PostBackHandler;

    public bool? TypedValue
    {
      get { return InnerControl.Checked; }
      // Null is stored as unchecked, so assigning null and reading it back gives false.
      set { InnerControl.Checked = value ?? false; }
    }

    public override void RegisterCustomEvents(List<CustomEvent> customEvents)
    {
      CustomEventsUtility.RegisterCustomEvents(InnerControl, customEvents);
    }

    protected override void OnInit(EventArgs e)
    {
      // View state is switched off before base initialisation runs.
      EnableViewState = false;
      base.OnInit(e);
    }

    protected override void Render(System.Web.UI.HtmlTextWriter writer)
    {
      if (ReadOnly)
      {
        Enabled = false;
      }

      // The __doPostBack target is this control's ClientID, which routes the postback to
      // RaisePostBackEvent below.
      if (PostBackHandler != null)
      {
        OnClientChangeScripts.Add("__doPostBack('" + ClientID + "')");
      }

      if (!string.IsNullOrEmpty(Description))
      {
        InnerControl.ToolTip = Description;
      }

      Label = AdditionalText;
      base.Render(writer);
    }

    public void RaisePostBackEvent(string eventArgument)
    {
      PostBackHandler?.Invoke(this, EventArgs.Empty);
    }

    public override void SetStyles()
    {
      base.SetStyles();
      // Runs after the base styles are applied, so the outer CssClass ends up on the inner check
      // box.
      InnerControl.CssClass = CssClass;
    }
  }
}
