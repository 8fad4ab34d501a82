/*
 * Wraps a true/false editor whose concrete inner control is chosen by ControlKind when the control
 * initialises, and renders only that inner control. Checked, PostBackHandler, RegisterCustomEvents
 * and AddClass are passed straight to the inner control, so they work only after OnInit has run.
 * Text, description, empty-value text and ReadOnly are copied onto the inner control just before
 * rendering.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Guts.CustomEventsFramework;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.DataView
{
  public class BoolControl : WebControl
  {
    /// <summary>
    /// Created in OnInit from ControlKind, so ControlKind must be set before initialisation.
    /// </summary>
    private IBoolControl _innerControl;

    public string ControlId => _innerControl.ClientID;

    public event EventHandler PostBackHandler
    {
      add { _innerControl.PostBackHandler += value; }
      remove { _innerControl.PostBackHandler -= value; }
    }

    public bool? Checked
    {
      get { return _innerControl.TypedValue; }
      set { _innerControl.TypedValue = value; }
    }

    public bool ReadOnly { get; set; }

    public BoolControlKind ControlKind { get; set; }

    public string AdditionalText { get; set; }

    public string Description { get; set; }

    public string EmptyValueText { get; set; }

    public string CSSStyle { get; set; }

    protected override void OnInit(EventArgs e)
    {
      // CreateControl returns null for any kind other than CheckBox and DropDownList; the cast
      // below then yields null and nothing is added to Controls.
      _innerControl = CreateControl(ControlKind);

      var control = _innerControl as WebControl;
      if (control != null)
      {
        Controls.Add(control);
      }
      base.OnInit(e);
    }

    private static IBoolControl CreateControl(BoolControlKind controlKind)
    {
      switch (controlKind)
      {
        case BoolControlKind.CheckBox:
          return new CheckBoxControl();
        case BoolControlKind.DropDownList:
          return new BoolDropDownList();
      }
      return null;
    }

    /// <summary>
    /// Empty begin and end tags make WebControl.Render emit no wrapper element, so only the child
    /// markup is rendered.
    /// </summary>
    public override void RenderBeginTag(System.Web.UI.HtmlTextWriter writer)
    {
    }

    public override void RenderEndTag(System.Web.UI.HtmlTextWriter writer)
    {

    }

    /// <summary>
    /// Copying here rather than in the setters means values assigned at any point before rendering
    /// still reach the inner control.
    /// </summary>
    protected override void Render(System.Web.UI.HtmlTextWriter writer)
    {
      _innerControl.AdditionalText = AdditionalText;
      _innerControl.Description = Description;
      _innerControl.EmptyValueText = EmptyValueText;
      _innerControl.ReadOnly = ReadOnly;

      base.Render(writer);
    }

    internal void RegisterCustomEvents(List<CustomEvent> customEvents)
    {
      _innerControl.RegisterCustomEvents(customEvents);
    }

    public void AddClass(params string[] classes)
    {
      _innerControl.AddClass(classes);
    }
  }
}
