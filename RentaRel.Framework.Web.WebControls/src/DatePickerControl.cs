using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web.Core.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// Date field rendered as the browser's date input (yyyy-MM-dd), limited by MinDate and MaxDate.
  /// </summary>
  public class DatePickerControl : TextBox
  {
    private const string Format = "yyyy-MM-dd";

    public DatePickerControl()
    {
      TextMode = TextBoxMode.Date;
    }

    public DatePickerDisplayModes DisplayMode { get; set; }

    public DateTime? MinDate { get; set; }

    public DateTime? MaxDate { get; set; }

    /// <summary>
    /// The date entered; null when the field is empty or holds no valid date.
    /// </summary>
    public DateTime? SelectedDate
    {
      get => DateTime.TryParseExact(Text, Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : (DateTime?)null;
      set => Text = value?.ToString(Format, CultureInfo.InvariantCulture) ?? string.Empty;
    }

    protected override void AddAttributesToRender(HtmlTextWriter writer)
    {
      base.AddAttributesToRender(writer);
      if (MinDate.HasValue)
      {
        writer.AddAttribute("min", MinDate.Value.ToString(Format, CultureInfo.InvariantCulture));
      }
      if (MaxDate.HasValue)
      {
        writer.AddAttribute("max", MaxDate.Value.ToString(Format, CultureInfo.InvariantCulture));
      }
    }
  }
}
