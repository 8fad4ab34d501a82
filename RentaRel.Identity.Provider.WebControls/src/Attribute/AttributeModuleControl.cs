/*
 * Supplies a base web control for attribute editing forms that carries CSS class names with
 * default values, plus static helpers that build left-aligned table cells and rows. A derived
 * control composes a row either as a label cell beside a control cell or as one text cell spanning
 * several columns, with widths given as percentages.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Identity.Provider.WebControls.Common;

namespace RentaRel.Identity.Provider.WebControls.Attribute;

public class AttributeModuleControl : ScriptedMessageControl
{
    /// <summary>
    /// Defaults every CSS property to a fixed class name so a derived control has classes even when
    /// the page sets none; the page may override each one after construction.
    /// </summary>
    public AttributeModuleControl()
    {
        CssButton = "CSS_Button";
        CssLabel = "CSS_Label";
        CssTextBox = "CSS_TextBox";
        CssTitle = "CSS_LabelTitle";
        CssLabelReq = "CSS_LabelReq";
        CssTableInfo = "CSS_InfoTable";
        CssLabelInfo = "CSS_LabelInfo";
    }

    public string CssButton
    {
        get;
        set;
    }

    public string CssLabel
    {
        get;
        set;
    }

    public string CssLabelInfo
    {
        get;
        set;
    }

    public string CssLabelReq
    {
        get;
        set;
    }

    public string CssTextBox
    {
        get;
        set;
    }

    public string CssTitle
    {
        get;
        set;
    }

    public string CssTableInfo
    {
        get;
        set;
    }

    /// <summary>
    /// Wraps a child control in a left-aligned cell; a_unit is a percentage, so 40 gives a width of
    /// 40%.
    /// </summary>
    protected static TableCell CreateCell(WebControl a_control, string a_style, double a_unit)
    {
        return new TableCell
            {
                CssClass = a_style,
                Style = { [HtmlTextWriterStyle.TextAlign] = "left" },
                Width = new Unit(a_unit, UnitType.Percentage),
                Controls = { a_control }
            };
    }

    protected static TableCell CreateCell(string a_desc, string a_style, double a_unit)
    {
        return new TableCell
            {
                CssClass = a_style,
                Style = { [HtmlTextWriterStyle.TextAlign] = "left" },
                Width = new Unit(a_unit, UnitType.Percentage),
                Text = a_desc
            };
    }

    /// <summary>
    /// Builds a text cell followed by a control cell; for example widths 30 and 70 split the row
    /// 30% and 70%.
    /// </summary>
    protected static TableRow CreateRow(string a_desc, string a_style, double a_unit, WebControl a_control, string a_controlStyle,
        double a_controlUnit)
    {
        return new TableRow
            {
                Cells =
                    {
                        CreateCell(a_desc, a_style, a_unit),
                        CreateCell(a_control, a_controlStyle, a_controlUnit)
                    }
            };
    }

    /// <summary>
    /// ColumnSpan is set after CreateCell because that helper takes no span; a span of 2 lets a
    /// heading or note stretch across a label and control column pair.
    /// </summary>
    protected static TableRow CreateRow(string a_desc, string a_style, double a_unit, int a_columnSpan)
    {
        var row = new TableRow();
        var cell = CreateCell(a_desc, a_style, a_unit);
        cell.ColumnSpan = a_columnSpan;
        row.Cells.Add(cell);
        return row;
    }
}
