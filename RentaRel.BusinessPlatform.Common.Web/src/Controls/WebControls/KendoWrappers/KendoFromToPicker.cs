/*
 * A date range picker that stores both ends in Text as two dates joined by
 * FromToSelectedRange.Glue. SelectedRange and SelectedRangeTyped cache their string and parsed
 * forms and write through to Text. FromToSelectedRange parses and formats that text, and treats
 * the pair MinValue to MaxValue as an empty range. The client receives the format, the mask and
 * the glue, plus date-only bounds and the range value when these are set. The current value is
 * read back through exactValue().
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RentaRel.BusinessPlatform.Common.Controls.WebControls.WebControlCore;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers {

  public class KendoFromToPicker : KendoDatePickerControl {

    private string _selectedRange;
    public string SelectedRange
    {
      // The string is cached and is built from SelectedRangeTyped only when nothing was set or
      // read before.
      get { return _selectedRange ?? (_selectedRange = SelectedRangeTyped.ToString()); }
      // Keeps the raw string, then parses it and writes through SelectedRangeTyped, so Text
      // receives the reformatted range. An unparseable string yields the empty range, and Text
      // becomes empty.
      set { SelectedRangeTyped = FromToSelectedRange.Parse(_selectedRange = value); }
    }

    private FromToSelectedRange _fromToSelectedRange;
    public FromToSelectedRange SelectedRangeTyped
    {
      // Parsed from Text on the first read and cached after that.
      get { return _fromToSelectedRange ?? (_fromToSelectedRange = FromToSelectedRange.Parse(Text)); }
      set { Text = (_fromToSelectedRange = value).ToString(); }
    }

    protected override string InitializationJavaScriptFunction => "kendoFromToPicker";

    protected override Dictionary<string, object> ControlArguments
    {
      get
      {
        return new Dictionary<string, object>
        {
          { "format", DateTimeFormat },
          { "mask", GetPattern(DateTimeFormat) },
          { "glue", FromToSelectedRange.Glue }
        };
      }
    }

    #region Overrides of KendoTextBoxControl


    /// <summary>
    /// Allows inherited controls to add initialization code prior to applying custom attributes
    /// </summary>
    protected override void SetArguments()
    {
      // This method replaces the parent's argument setup. No showCalendarButton argument is sent,
      // and both bounds are cut to midnight with .Date.
      if (MinDate > DateTime.MinValue)
      {
        Arguments["min"] = MinDate.Date;
      }

      if (MaxDate < DateTime.MaxValue)
      {
        Arguments["max"] = MaxDate.Date;
      }

      if (!SelectedRangeTyped.IsEmpty)
      {
        // The range object is serialized with from and to properties; IsEmpty is left out because
        // of JsonIgnore.
        Arguments["value"] = SelectedRangeTyped;
      }
    }

    public static bool IsCorrectRange(string range)
    {
      // True for a single parseable date, or for two parseable dates around Glue, unless they form
      // the exact MinValue to MaxValue pair. Any other text parses to the empty range.
      return !FromToSelectedRange.Parse(range).IsEmpty;
    }
    #endregion

    /// <summary>
    /// The client value is read through the widget's exactValue() call.
    /// </summary>
    public override JRaw JavaScriptValue => new JRaw(KendoJavaScriptControl + ".exactValue()");
  }

  /// <summary>
  /// A date range whose From and To default to MinValue and MaxValue; together these defaults mean
  /// no range.
  /// </summary>
  public class FromToSelectedRange {

    public FromToSelectedRange()
    {

    }

    [JsonProperty("from")]
    public DateTime From { get; set; } = DateTime.MinValue;

    [JsonProperty("to")]
    public DateTime To { get; set; } = DateTime.MaxValue;

    /// <summary>
    /// A single date gives a range whose two ends are equal.
    /// </summary>
    public FromToSelectedRange(DateTime dateTime) : this(dateTime, dateTime)
    {

    }

    public FromToSelectedRange(DateTime from, DateTime to)
    {
      From = from;
      To = to;
    }
    public static FromToSelectedRange Parse(string text)
    {
      // Splitting "A --- B" on Glue gives two parts, and text without Glue gives one. Empty text
      // gives one empty part, which fails TryParse and falls through to the empty range.
      string[] texts = text.Split(new[] { Glue },StringSplitOptions.None);
      DateTime dateTime;
      if (texts.Length == 1 && DateTime.TryParse(texts[0], out dateTime))
      {
        return new FromToSelectedRange(dateTime);
      }
      DateTime dateTimeTo;
      if (texts.Length == 2 && DateTime.TryParse(texts[0], out dateTime) && DateTime.TryParse(texts[1], out dateTimeTo))
      {
        return new FromToSelectedRange(dateTime, dateTimeTo);
      }
      return new FromToSelectedRange();
    }

    /// <summary>
    /// Computed once, when the type is initialized.
    /// </summary>
    private static readonly string DateFormat = CultureTools.GetCorrectDateTimeFormat(TextFormat.Date_format);
    public const string Glue = " --- ";
    public override string ToString()
    {
      // An empty range formats as an empty string, which Parse turns back into the empty range.
      return IsEmpty ? string.Empty : From.ToString(DateFormat) + Glue + To.ToString(DateFormat);
    }
    [JsonIgnore]
    public bool IsEmpty => From == DateTime.MinValue && To == DateTime.MaxValue;
  }

}
