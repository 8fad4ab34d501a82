using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// Drop-down list of the control kit: options added by value and text, an optional client function
  /// called on change and a maximum height of the open list.
  /// </summary>
  public class DropDownListControl : DropDownList
  {
    /// <summary>
    /// Name of the client function called when the selection changes.
    /// </summary>
    public string OnChangeClient { get; set; }

    public Unit MaxOptionHeight { get; set; }

    public void AddOption(string a_value, string a_text)
    {
      Items.Add(new ListItem(a_text, a_value));
    }

    /// <summary>
    /// Adds an option and selects it.
    /// </summary>
    public void AddOptionDefault(string a_value, string a_text)
    {
      AddOption(a_value, a_text);
      SelectedValue = a_value;
    }

    protected override void AddAttributesToRender(HtmlTextWriter writer)
    {
      base.AddAttributesToRender(writer);
      if (!string.IsNullOrEmpty(OnChangeClient))
      {
        writer.AddAttribute(HtmlTextWriterAttribute.Onchange, OnChangeClient + "();");
      }
      if (!MaxOptionHeight.IsEmpty)
      {
        writer.AddStyleAttribute("max-height", MaxOptionHeight.ToString());
      }
    }
  }
}
