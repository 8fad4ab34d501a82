using System.Globalization;

namespace RentaRel.BusinessPlatform.Common {
  /// <summary>
  /// The date and time formats the platform shows.
  /// </summary>
  public enum DateTimeFormat {
    LongDateFormat,
    DateFormatWithSeconds,
    FullDateFormatWithSeconds
  }

  public static partial class CultureTools {
    /// <summary>
    /// The culture values are shown in.
    /// </summary>
    public static CultureInfo GetCurrentCultureInfo() {
      return CultureInfo.CurrentCulture;
    }

    /// <summary>
    /// The current culture's pattern for a date and time format.
    /// </summary>
    public static string GetCorrectDateTimeFormat(DateTimeFormat a_format) {
      var format = CultureInfo.CurrentCulture.DateTimeFormat;
      switch (a_format) {
        case DateTimeFormat.DateFormatWithSeconds:
        case DateTimeFormat.FullDateFormatWithSeconds:
          return format.ShortDatePattern + " " + format.LongTimePattern;
        default:
          return format.ShortDatePattern;
      }
    }
  }
}
