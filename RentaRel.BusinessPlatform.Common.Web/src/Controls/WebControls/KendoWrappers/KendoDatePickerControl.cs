/*
 * A text-box-based date picker whose value lives in Text. SelectedDate parses Text when read and
 * writes formatted text when set, using DateTimeFormat. The kendoMaskedDatePicker arguments carry
 * the format and a digit mask derived from it. Value, min and max are sent only when they differ
 * from the DateTime.MinValue and DateTime.MaxValue defaults. Render calls SetArguments itself, so
 * these values reflect the control's state at render time.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using RentaRel.BusinessPlatform.Common.Controls.WebControls.WebControlCore;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
  public class KendoDatePickerControl : KendoTextBoxControl
  {

    /// <summary>
    /// Matches any year, hour, minute, second or day letter in either case, so month letters M are
    /// matched as well.
    /// </summary>
    private static readonly Regex Regex = new Regex("[yhmsd]", RegexOptions.Compiled | RegexOptions.IgnoreCase);

    public string DateTimeFormat { get; set; } = CultureTools.GetCorrectDateTimeFormat(TextFormat.Date_format);

    public bool ShowCalendarButton { get; set; } = true;

    public DateTime MinDate { get; set; } = DateTime.MinValue;

    public DateTime MaxDate { get; set; } = DateTime.MaxValue;

    private DateTime? _selectedDate;

    /// <summary>
    /// Text wins when it parses; empty text gives null; otherwise the last parsed value is returned.
    /// </summary>
    public DateTime? SelectedDate
    {
      get
      {
        DateTime dateTime;
        if (DateTime.TryParse(Text, out dateTime))
        {
          _selectedDate = dateTime;
        }
        else if (string.IsNullOrEmpty(Text))
        {
          _selectedDate = null;
        }
        return _selectedDate;
      }
      set
      {
        // Setting null makes Text null, and the getter then reads that as no date.
        Text = value?.ToString(DateTimeFormat);
      }
    }

    protected override string InitializationJavaScriptFunction => "kendoMaskedDatePicker";
    
    protected override Dictionary<string, object> ControlArguments
    {
      get
      {
        return new Dictionary<string, object>
        {
          { "format", DateTimeFormat },
          { "mask", GetPattern(DateTimeFormat) }
        };
      }
    }

    protected override void SetArguments()
    {
      base.SetArguments();

      // When SelectedDate is null the comparison is false, so no value argument is sent for an
      // empty picker.
      if (SelectedDate > DateTime.MinValue)
      {
        Arguments["value"] = SelectedDate;
      }

      if (MinDate > DateTime.MinValue)
      {
        Arguments["min"] = MinDate;
      }

      if (MaxDate < DateTime.MaxValue)
      {
        Arguments["max"] = MaxDate;
      }

      Arguments["showCalendarButton"] = ShowCalendarButton;
    }

    protected override void Render(System.Web.UI.HtmlTextWriter writer)
    {
      SetArguments();
      base.Render(writer);
    }

    /// <summary>
    /// Replaces every date letter with 0. For example, "dd.MM.yyyy" becomes "00.00.0000", which is
    /// the mask sent together with the format.
    /// </summary>
    protected string GetPattern(string dateFormat)
    {
      return Regex.Replace(dateFormat, "0");
    }



  }
}
