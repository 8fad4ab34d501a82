/*
 * Wraps one filter field in form-group markup. The container holds the field's layout values, and
 * its Instantiate methods add literal child controls that read those values at render time. A
 * start template opens an outer div, writes the label and opens an inner div, and the end template
 * closes both, so each start call needs a matching end call with the field's input controls added
 * between them.
 */
using System.Web.UI;
using RentaRel.BusinessPlatform.Lists.Filters.Interfaces;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters
{
  /// <summary>
  /// As an INamingContainer it gives its child controls IDs prefixed with its own ID, so controls
  /// in different field wrappers don't clash.
  /// </summary>
  public class FieldTemplateContainer : Control, INamingContainer
  {
    private readonly Size _inputCellSize;

    /// <summary>
    /// Maps the stored size onto an odd cell count: a Size whose Value is 3 gives 3 * 2 - 1 = 5.
    /// </summary>
    public int InputCellSize => this._inputCellSize.Value * 2 - 1;

    public string FieldClientId { get; }

    public string FieldTitle { get; }

    public string LabelCellCssClass { get; }

    public string InputCellCssClass { get; }

    public int RowIndex { get; }

    public bool FirstInRow { get; }

    public bool IsHorizontalLayout { get; }

    public FieldTemplateContainer(
      Size inputCellSize,
      int zeroBasedRowIndex,
      string fieldClientId,
      string fieldTitle,
      string labelCellCssClass,
      string inputCellCssClass,
      bool firstInRow,
      bool isHorizontalLayout)
    {
      this._inputCellSize = inputCellSize;
      this.FieldClientId = fieldClientId;
      this.FieldTitle = fieldTitle;
      this.LabelCellCssClass = labelCellCssClass;
      this.InputCellCssClass = inputCellCssClass;
      // Stored one-based, so the first row (index 0) reports RowIndex 1.
      this.RowIndex = zeroBasedRowIndex + 1;
      this.FirstInRow = firstInRow;
      this.IsHorizontalLayout = isHorizontalLayout;
    }

    public void InstantiateDefaultStartTemplate(int columns)
    {
      this.Controls.Add((Control) (FieldTemplateContainer.DefaultStartTemplate) new FieldTemplateContainer.DefaultStartTemplate(this, columns));
    }

    public void InstantiateComboStartTemplate(int columns)
    {
      this.Controls.Add((Control) (FieldTemplateContainer.ComboStartTemplate) new FieldTemplateContainer.ComboStartTemplate(this, columns));
    }

    public void InstantiateDefaultEndTemplate()
    {
      // Closes the inner and outer divs that either start template opened.
      this.Controls.Add(new LiteralControl("</div></div>"));
    }

    private class DefaultStartTemplate : LiteralControl
    {
      private readonly FieldTemplateContainer _dataSource;
      private readonly int _columns;

      public DefaultStartTemplate(FieldTemplateContainer dataSource, int columns)
      {
        this._dataSource = dataSource;
        this._columns = columns;
      }

      protected override void Render(HtmlTextWriter output)
      {
        // Horizontal layout adds the row class, gives the label col-md-3 and makes the inner div a
        // col. {0} is the column count and {1} the field title, filled in through the format
        // overload of Write.
        output.Write(this._dataSource.IsHorizontalLayout ? "<div class=\"form-group row col-md-{0}\"><label class=\"control-label col-md-3\">{1}</label><div class=\"col\">" : "<div class=\"form-group  col-md-{0}\"><label class=\"control-label\">{1}</label><div>", (object) this._columns, (object) this._dataSource.FieldTitle);
      }
    }

    private class ComboStartTemplate : LiteralControl
    {
      private readonly FieldTemplateContainer _dataSource;
      private readonly int _columns;

      public ComboStartTemplate(FieldTemplateContainer dataSource, int columns)
      {
        this._dataSource = dataSource;
        this._columns = columns;
      }

      protected override void Render(HtmlTextWriter output)
      {
        // Writes the same markup as the default start template, reading the container's layout
        // flag and title only when the page renders.
        output.Write(this._dataSource.IsHorizontalLayout ? "<div class=\"form-group row col-md-{0}\"><label class=\"control-label col-md-3\">{1}</label><div class=\"col\">" : "<div class=\"form-group col-md-{0}\"><label class=\"control-label\">{1}</label><div>", (object) this._columns, (object) this._dataSource.FieldTitle);
      }
    }
  }
}
