/*
 * A Kendo drop-down bound to a nullable bool. It offers two localized options with values "true"
 * and "false", and its blank entry stands for null. Incoming strings are matched
 * case-insensitively: "true" and "1" become true, "false" and "0" become false, empty becomes
 * null, and anything else fails parsing. At render time it disables itself when read-only, adds a
 * label and a tooltip, and turns off search. When a server handler is attached, it emits a client
 * __doPostBack on change, which returns through RaisePostBackEvent to raise PostBackHandler.
 */
namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.DataView
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Web.UI;
  using Common.Web.Controls.WebControls.KendoWrappers;
  using Guts.CustomEventsFramework;
  using Resources.Lang;

  public class BoolDropDownList : KendoTypedDropDownControl<bool?>, IBoolControl, IPostBackEventHandler
  {
    private const string True = "true";
    private const string False = "false";
    private const string One = "1";
    private const string Zero = "0";
    
    public string AdditionalText { get; set; }
    
    public string Description { get; set; }
    
    public string EmptyValueText { get; set; }

    #region Typed version

    protected override bool? EmptyValue => null;

    protected override bool IsEmpty(bool? value) => value == EmptyValue;
    

    protected override string InitializationJavaScriptFunction => "kendoDropDownList";

    public bool? TypedValue
    {
      get { return SelectedValue; }
      set { SelectedValue = value; }
    }

    public override void RegisterCustomEvents(List<CustomEvent> customEvents)
    {
      // SingleOrDefault throws if two events are named OnClick. A single OnClick is renamed and
      // rebound, so its handler runs on the drop-down's change event instead.
      CustomEvent customEvent = customEvents.SingleOrDefault(x => x.Name == "OnClick");
      if (customEvent != null)
      {
        customEvent.Name = "OnChange";
        customEvent.JavaScriptControlEvent = AvailableControlEvent.OnChangeEvent();
      }

      base.RegisterCustomEvents(customEvents);
    }

    protected override bool? ConvertValue(string valueAsString)
    {
      // Lower-casing lets "TRUE" or "True" match the constants; a null input stays null and is
      // treated as empty.
      valueAsString = valueAsString?.ToLower();
      if (string.IsNullOrEmpty(valueAsString))
        return EmptyValue;
      if (valueAsString == True || valueAsString == One)
        return true;
      
      if (valueAsString == False || valueAsString == Zero)
        return false;
      
      throw new FormatException();
    }

    /// <summary>
    /// Example: "yes" makes ConvertValue throw, so output is null and the result is false; "" gives
    /// true with a null output.
    /// </summary>
    protected override bool TryParse(string value, out bool? output)
    {
      try
      {
        output = ConvertValue(value);
      }
      catch (FormatException)
      {
        output = EmptyValue;
        return false;
      }

      return true;
    }

    #endregion

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      AddOption(FormsWeb.Tak, True);
      AddOption(FormsWeb.Nie, False);
    }

    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);

      SelectedValue = TypedValue;
    }

    protected override void Render(HtmlTextWriter writer)
    {
      if (ReadOnly)
      {
        Enabled = false;
      }

      if (PostBackHandler != null)
      {
        // UniqueID is the postback target, which ASP.NET routes back to RaisePostBackEvent on this
        // control.
        OnClientChangeScripts.Add(String.Format("__doPostBack(\"{0}\")", UniqueID));
      }

      if (!string.IsNullOrEmpty(AdditionalText))
      {
        writer.Write(@"<label for=""{0}"">{1}</label>", ClientID, AdditionalText);
      }

      if (!String.IsNullOrEmpty(Description))
      {
        ToolTip = Description;
      }

      Searchable = false;
      SetBlankValueText(EmptyValueText);
      base.Render(writer);
    }

    public event EventHandler PostBackHandler;

    public void RaisePostBackEvent(string eventArgument)
    {
      PostBackHandler?.Invoke(this, EventArgs.Empty);
    }
  }
}
