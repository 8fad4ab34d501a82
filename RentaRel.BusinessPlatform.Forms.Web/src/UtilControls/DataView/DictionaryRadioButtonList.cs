/*
 * A radio-button list filled from label/Guid pairs and rendered as a Kendo-styled unordered list
 * instead of the default markup. Setting Values rebuilds the items. Setting ValueSelected, or
 * calling SelectValue, stores the pair and selects the item whose value is the Guid's string.
 * Render writes each option as an li holding a radio input and a label, optionally chaining a
 * client RadioButtonClick call. It then starts the client control and registers it as a
 * kendoRadioButtonList.
 */
using System;
using System.Collections.Generic;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.ComponentModel;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.Utility;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.DataView
{
  public class DictionaryRadioButtonList : RadioButtonList, IDictionaryControl
  {
    /// <summary>
    /// Null until Values is assigned; SelectValue and FillList read it, so Values must be set
    /// before either runs.
    /// </summary>
    private List<KeyValuePair<string, Guid>> _values;

    private KeyValuePair<string, Guid> _valueSelected;

    internal bool AttachEvent { get; set; }

    public Guid DictionaryStructure { get; set; }

    public string ControlId
    {
      get
      {
        return ClientID;
      }
    }

    public string Description
    {
      get
      {
        return ToolTip;
      }
      set
      {
        if (!String.IsNullOrEmpty(value))
        {
          ToolTip = value;
        }
      }
    }

    public string CSSStyle
    {
      get;
      set;
    }

    public KeyValuePair<string, Guid> ValueSelected
    {
      get
      {
        return _valueSelected;
      }
      set
      {
        _valueSelected = value;
        // Uses the Guid's string form, matching the ListItem values created in FillList.
        SelectedValue = value.Value.ToString();
      }
    }

    public List<KeyValuePair<string, Guid>> Values
    {
      get
      {
        return _values;
      }
      set
      {
        _values = value;
        FillList();
      }
    }

    public void SelectValue(Guid value)
    {
      // The loop does not stop at a match, so if several pairs share the Guid, the last one
      // becomes selected.
      Values.ForEach(item =>
      {
        if (item.Value == value)
        {
          ValueSelected = item;
        }
      });
    }

    private void FillList()
    {
      Items.Clear();
      Controls.Clear();
      _values.ForEach(value =>
      {
        ListItem item = new ListItem(value.Key, value.Value.ToString());
        // The label is also stored as a title attribute, which Render reads back as the label's
        // tooltip.
        item.Attributes["title"] = value.Key.ToString();

        Items.Add(item);
      });
    }

    public IEnumerable<string> ItemsClientIds
    {
      get
      {
        // Follows the same ClientID_index pattern Render uses for each input id, so these match
        // the rendered radios.
        for (int i = 0; i < Items.Count; i++)
        {
          yield return ClientID + "_" + i;
        }
      }
    }

    /// <summary>
    /// Left empty so no wrapper tag is written; Render writes its own ul element instead.
    /// </summary>
    public override void RenderBeginTag(HtmlTextWriter writer)
    {
    }

    public override void RenderEndTag(HtmlTextWriter writer)
    {
    }

    protected override void CreateChildControls()
    {
      Controls.Clear();
    }

    protected override void Render(HtmlTextWriter writer)
    {
      // Exposes the current selection as data-value, written onto the ul by Attributes.Render
      // below.
      Attributes["data-value"] = SelectedValue;
      int i = 0;
      writer.Write(@"<ul id=""{0}"" class=""k-radio-list k-list-vertical fieldlist {1}""", ClientID, CssClass);
      Attributes.Render(writer);
      writer.Write(">");
      foreach (ListItem li in Items)
      {
        string id = string.Format("{0}_{1}", ClientID, i++);

        string isChecked = li.Selected ? " checked=\"checked\"" : "";
        string ctlDisabled = (!li.Enabled || !Enabled) ? " disabled=\"disabled\"" : "";

        string liAttr = li.Attributes["onclick"];
        // Trailing semicolons are stripped and one is re-added, so a following call can be
        // appended; e.g. "f();;" becomes "f();" and then "f();RadioButtonClick(this)" when
        // AttachEvent is set.
        string attributes = liAttr != null ? HttpUtility.HtmlEncode(liAttr.TrimEnd(';')) + ";" : string.Empty;

        string onclick = AttachEvent
          ? (string.IsNullOrEmpty(li.Attributes["onclick"]) ? " onclick=\"RadioButtonClick(this)\"" : " onclick=\"" + attributes + "RadioButtonClick(this)\"")
          : " onclick=\"" + attributes + "\"";

        // Removed so li.Attributes.Render below does not write class, or write onclick a second
        // time.
        li.Attributes.Remove("class");
        li.Attributes.Remove("onclick");

        writer.Write("<li k-radio-item>");
        writer.Write(@"<input type=""radio"" name=""{0}"" id=""{1}"" class=""k-radio k-radio-md"" value=""{2}""{3}{4}{5}", UniqueID, id, li.Value, isChecked, ctlDisabled, onclick);
        li.Attributes.Render(writer);
        writer.Write("/>");

        writer.Write(@"<label class=""k-radio-label"" for=""{0}"" title=""{1}"">{2}</label>", id, HttpUtility.HtmlAttributeEncode(li.Attributes["title"]), HttpUtility.HtmlEncode(li.Text));
        writer.Write("</li>");
      }

      writer.Write("</ul>");

      writer.Write("<script>VBP.Control.initControl('" + ClientID + "')</script>");

      JsArgumentsHelper.AddJsControl(Page, "kendoRadioButtonList", ClientID, String.Empty);
    }
  }

}
