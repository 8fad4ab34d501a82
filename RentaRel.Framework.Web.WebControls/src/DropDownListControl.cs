using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// Drop-down list of the control kit: options added by value and text, an optional client function
  /// called on change and a maximum height of the open list. Its owner adds the options on each request (they are
  /// not kept in the view state), its DataSource is bound after them before rendering, and its selected value is the
  /// one posted unless its owner chooses one.
  /// </summary>
  public class DropDownListControl : DropDownList
  {
    /// <summary>
    /// Name of the client function called when the selection changes.
    /// </summary>
    public string OnChangeClient { get; set; }

    public Unit MaxOptionHeight { get; set; }

    private bool m_selectedByOwner;
    // The owner's choice, also before its options are added (the list has none to select until then).
    private string m_ownerValue;

    public DropDownListControl()
    {
      EnableViewState = false;
      AppendDataBoundItems = true;
    }

    private string PostedValue => Page != null && Page.IsPostBack ? Page.Request.Form[UniqueID] : null;

    public override string SelectedValue
    {
      get => m_selectedByOwner ? m_ownerValue : PostedValue ?? base.SelectedValue;
      set
      {
        base.SelectedValue = m_ownerValue = value;
        m_selectedByOwner = true;
      }
    }

    protected override void OnPreRender(System.EventArgs e)
    {
      if (DataSource != null)
      {
        DataBind();
      }
      if (!m_selectedByOwner && Items.FindByValue(PostedValue ?? string.Empty) != null)
      {
        base.SelectedValue = PostedValue;
      }
      base.OnPreRender(e);
    }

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
      base.SelectedValue = a_value;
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
