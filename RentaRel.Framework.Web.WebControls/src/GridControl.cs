/*
 * Renders a paged, sortable table with a selection column and a pager, all driven by post backs to
 * the same control. On a post back, OnInit collects the posted selection, RaisePostBackEvent then
 * updates the sort and page kept in the view state, and OnPreRender asks the Refresh delegate for
 * one page of rows and the total count. RenderContents and RenderPager then write these out. The
 * rows and total live only for the current request, while sort, page and page size survive post
 * backs in the view state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web.Core.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// Paged, sortable grid filled through <see cref="Refresh"/> (one page at a time, one-based page number).
  /// Rows are chosen with check boxes (radio buttons unless <see cref="Multiselect"/>) whose values are the
  /// rows' <see cref="DataKeyField"/>; a header click sorts, a pager click changes the page (post backs).
  /// </summary>
  public class GridControl : WebControl, IPostBackEventHandler, IGrid
  {
    /// <summary>
    /// Keys of the checked rows. They are filled from the posted form in OnInit or replaced by
    /// SetSelectedValue, and read when rendering to check the matching inputs.
    /// </summary>
    private readonly Collection<string> m_selectedValues = new Collection<string>();
    /// <summary>
    /// Set only by OnPreRender through Refresh; null until then, which renders as no rows.
    /// </summary>
    private DataTable m_data;
    /// <summary>
    /// Total rows over all pages, also from Refresh; it sets the pager's page count.
    /// </summary>
    private int m_total;

    public GridRefreshHandler<DataTable> Refresh { get; set; }
    public List<IGridColumn> Columns { get; } = new List<IGridColumn>();
    public string DataKeyField { get; set; }
    public bool Multiselect { get; set; }
    public bool Resizable { get; set; }
    public bool ShowToggleBtn { get; set; }
    public bool AutoHeight { get; set; }
    public string RecordPerPageOptions { get; set; }
    public string NoRecordMsg { get; set; }
    public string PageMsg { get; set; }
    public string PageStat { get; set; }
    public string Procmsg { get; set; }

    /// <summary>
    /// Name of a client function called when a refresh brings no rows.
    /// </summary>
    public string OnDataEmpty { get; set; }

    public Collection<string> SelectedValues => m_selectedValues;

    /// <summary>
    /// Script run on the client after each refresh.
    /// </summary>
    public string JavaScriptAfterRefresh { get; set; }

    #region Options of the client grid this server-rendered grid does not use
    public bool Autoload { get; set; }
    public bool GetDataOnStart { get; set; }
    public double BlockOpacity { get; set; }
    public List<IGridButton> Buttons { get; } = new List<IGridButton>();
    public bool DisableRows { get; set; }
    public string ErrorMsg { get; set; }
    public bool HideOnSubmit { get; set; }
    public int MinColToggle { get; set; }
    public int MinHeight { get; set; }
    public int MinWidth { get; set; }
    public bool ComplexMultiselect { get; set; }
    public bool NoWrap { get; set; }
    public string OnChangeSort { get; set; }
    public string OnSubmit { get; set; }
    public string OnSuccess { get; set; }
    public string OnRefreshException { get; set; }
    public string OnToggleCol { get; set; }
    public string OnClientSelectChange { get; set; }
    public string OnClientDoubleClick { get; set; }
    public string OnePageStat { get; set; }
    public string ProcessingPage { get; set; }
    public Control SearchPanel { get; set; }
    public bool Striped { get; set; }
    public bool TableToggleBtn { get; set; }
    public string Title { get; set; }
    public int Total { get; set; }
    public bool UsePager { get; set; }
    public bool UsePaging { get; set; }
    public string ClientClik { get; set; }
    public string ParentID { get; set; }
    public string SearchButtonClientID { get; set; }
    public bool SearchPanelAutoPostBack { get; set; }
    public string EditControlPath { get; set; }
    public eControlType EditControType { get; set; }
    public GridCellSelectHandler CellSelected { get; set; }
    public GridEditControlInit EditControlInit { get; set; }
    public bool SelectOneRow { get; set; }
    public bool RememberSelectedValues { get; set; }
    public bool LoadGridOnRequest { get; set; }
    public string ClientLoadMethod => ClientRefreshMethod;
    public string ClientSelectedValueMethod => "document.querySelector('input[name=\"" + UniqueID + "$sel\"]:checked').value";

    public void ProcessClientClick(string a_strMethod, string a_strParent)
    {
      ClientClik = a_strMethod;
      ParentID = a_strParent;
    }
    #endregion

    /// <summary>
    /// Sort and page state is kept in the view state under short keys, so it survives post backs;
    /// SortOrder reads as asc when never set.
    /// </summary>
    public string SortName
    {
      get => (string)ViewState["sn"];
      set => ViewState["sn"] = value;
    }

    public string SortOrder
    {
      get => (string)ViewState["so"] ?? "asc";
      set => ViewState["so"] = value;
    }

    /// <summary>
    /// Null means the first page; OnPreRender and RenderPager both read it as 1.
    /// </summary>
    public int? CurrentPage
    {
      get => (int?)ViewState["cp"];
      set => ViewState["cp"] = value;
    }

    /// <summary>
    /// When null, PageSize falls back to the first entry of RecordPerPageOptions.
    /// </summary>
    public int? RecordPerPage
    {
      get => (int?)ViewState["rp"];
      set => ViewState["rp"] = value;
    }

    /// <summary>
    /// Script that posts back with the argument refresh. RaisePostBackEvent matches neither of its
    /// prefixes for it, so the post back only reruns the OnPreRender refresh with the kept sort and
    /// page.
    /// </summary>
    public string ClientRefreshMethod => Page.ClientScript.GetPostBackEventReference(this, "refresh");

    /// <summary>
    /// Replaces the selection with the single key. Called before OnInit on a post back, the posted
    /// values are still added after it.
    /// </summary>
    public void SetSelectedValue(string a_value)
    {
      m_selectedValues.Clear();
      m_selectedValues.Add(a_value);
    }

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      if (Page.IsPostBack)
      {
        // All inputs of the selection column share this name, so radio buttons post one value and
        // check boxes post one per checked row. With none checked GetValues gives null, hence the
        // empty array.
        foreach (var value in Page.Request.Form.GetValues(UniqueID + "$sel") ?? new string[0])
        {
          m_selectedValues.Add(value);
        }
      }
    }

    public void RaisePostBackEvent(string eventArgument)
    {
      // Arguments come from links this control writes: page:N from the pager and sort:field from a
      // header.
      if (eventArgument.StartsWith("page:"))
      {
        CurrentPage = int.Parse(eventArgument.Substring(5));
      }
      else if (eventArgument.StartsWith("sort:"))
      {
        var field = eventArgument.Substring(5);
        // Clicking the sorted field while ascending flips it to descending; any other click sorts
        // ascending. For SortName Name and asc, sort:Name gives desc, a second sort:Name gives
        // asc, and sort:Date gives Date asc.
        SortOrder = field == SortName && SortOrder == "asc" ? "desc" : "asc";
        SortName = field;
        // A new sort starts again on page 1.
        CurrentPage = 1;
      }
    }

    /// <summary>
    /// The explicit size wins. Otherwise the first entry of the comma list is used: "20, 50" gives
    /// 20, and no list gives 10. Entries must parse as integers.
    /// </summary>
    private int PageSize => RecordPerPage
                            ?? (RecordPerPageOptions ?? "10").Split(',').Select(x => int.Parse(x.Trim())).First();

    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);
      // Reset first so a hidden grid, or one without Refresh, renders no rows and a single page.
      m_data = null;
      m_total = 0;
      if (Visible && Refresh != null)
      {
        // Refresh fills the total and the rows of the requested page; the filter dictionary passed
        // is always empty.
        Refresh(out m_total, out m_data, PageSize, CurrentPage ?? 1, SortName, SortOrder, new Dictionary<string, string>());
        if (!string.IsNullOrEmpty(JavaScriptAfterRefresh))
        {
          // Its key differs from the OnDataEmpty script's key, so both can be registered on one
          // page.
          Page.ClientScript.RegisterStartupScript(typeof(GridControl), ClientID + "_after", JavaScriptAfterRefresh, true);
        }
        // Fires only when Refresh reports a total of zero.
        if (m_total == 0 && !string.IsNullOrEmpty(OnDataEmpty))
        {
          Page.ClientScript.RegisterStartupScript(typeof(GridControl), ClientID, OnDataEmpty + "();", true);
        }
      }
    }

    protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Div;

    protected override void RenderContents(HtmlTextWriter writer)
    {
      // AddAttribute calls are queued for the next RenderBeginTag, which is why each one comes
      // just before the tag it belongs to.
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "CSS_Grid");
      writer.RenderBeginTag(HtmlTextWriterTag.Table);
      writer.RenderBeginTag(HtmlTextWriterTag.Tr);
      // Empty header cell above the selection column.
      writer.RenderBeginTag(HtmlTextWriterTag.Th);
      writer.RenderEndTag();
      foreach (var column in Columns)
      {
        if (!column.Width.IsEmpty)
        {
          writer.AddStyleAttribute(HtmlTextWriterStyle.Width, column.Width.ToString());
        }
        writer.RenderBeginTag(HtmlTextWriterTag.Th);
        // A disabled grid gets plain header text, so no sort can be posted from it.
        if (column.Sortable && Enabled)
        {
          writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, "sort:" + column.DataField));
          writer.RenderBeginTag(HtmlTextWriterTag.A);
          writer.WriteEncodedText(column.HeaderText ?? string.Empty);
          writer.RenderEndTag();
        }
        else
        {
          writer.WriteEncodedText(column.HeaderText ?? string.Empty);
        }
        writer.RenderEndTag();
      }
      writer.RenderEndTag();

      // With no rows, one cell spans the selection column plus every data column.
      var rows = m_data?.Rows.Cast<DataRow>().ToList() ?? new List<DataRow>();
      if (rows.Count == 0)
      {
        writer.RenderBeginTag(HtmlTextWriterTag.Tr);
        writer.AddAttribute(HtmlTextWriterAttribute.Colspan, (Columns.Count + 1).ToString());
        writer.RenderBeginTag(HtmlTextWriterTag.Td);
        writer.WriteEncodedText(NoRecordMsg ?? string.Empty);
        writer.RenderEndTag();
        writer.RenderEndTag();
      }
      foreach (var row in rows)
      {
        // DataKeyField must name a column of the data. Its value becomes the input's value and is
        // what comes back in SelectedValues.
        var key = Convert.ToString(row[DataKeyField]);
        writer.RenderBeginTag(HtmlTextWriterTag.Tr);
        writer.RenderBeginTag(HtmlTextWriterTag.Td);
        writer.AddAttribute(HtmlTextWriterAttribute.Type, Multiselect ? "checkbox" : "radio");
        writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$sel");
        writer.AddAttribute(HtmlTextWriterAttribute.Value, key);
        // Keys posted or set through SetSelectedValue render checked.
        if (m_selectedValues.Contains(key))
        {
          writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
        }
        if (!Enabled)
        {
          writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
        }
        writer.RenderBeginTag(HtmlTextWriterTag.Input);
        writer.RenderEndTag();
        writer.RenderEndTag();
        foreach (var column in Columns)
        {
          writer.RenderBeginTag(HtmlTextWriterTag.Td);
          // A grid column whose field is missing from the data passes null to the column's
          // ToString.
          var value = row.Table.Columns.Contains(column.DataField) ? row[column.DataField] : null;
          writer.WriteEncodedText(column.ToString(value));
          writer.RenderEndTag();
        }
        writer.RenderEndTag();
      }
      writer.RenderEndTag();
      RenderPager(writer);
    }

    private void RenderPager(HtmlTextWriter writer)
    {
      // Ceiling of total over page size, at least 1: 25 rows at 10 per page give (25+9)/10 = 3
      // pages, and 0 rows give 1.
      var pages = Math.Max(1, (m_total + PageSize - 1) / PageSize);
      var current = CurrentPage ?? 1;
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "CSS_GridPager");
      writer.RenderBeginTag(HtmlTextWriterTag.Div);
      for (int page = 1; page <= pages; page++)
      {
        // The current page is shown bold without a link; the others post page:N.
        if (page == current)
        {
          writer.RenderBeginTag(HtmlTextWriterTag.B);
          writer.Write(page);
          writer.RenderEndTag();
        }
        else
        {
          writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, "page:" + page));
          writer.RenderBeginTag(HtmlTextWriterTag.A);
          writer.Write(page);
          writer.RenderEndTag();
        }
        writer.Write(" ");
      }
      writer.RenderEndTag();
    }
  }
}
