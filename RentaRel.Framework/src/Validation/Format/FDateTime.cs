using System;
using System.Globalization;
using RentaRel.Framework.Validation.Format;

namespace RentaRel.Framework.Validation.Format {
  /// <summary>
  /// Metody rozszerzające typ obiektu System.DateTime
  /// </summary>
  public static class FDateTime
  {
    /// <summary>
    /// Funkcja ToString()
    /// </summary>
    /// <param name="a_dateTime">Obiekt rozszerzany</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatDate(this DateTime a_dateTime)
    {
      return a_dateTime.FormatDate("(brak)");
    }
    /// <summary>
    /// Funkcja ToString()
    /// </summary>
    /// <param name="a_dateTime">Obiekt rozszerzany</param>
    /// <param name="a_blankValue">Wartość null</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatDate(this DateTime a_dateTime, string a_blankValue)
    {
      // DateTime.MinValue stands for "no date" and is shown as a_blankValue.
      if ((a_dateTime != DateTime.MinValue))
        return a_dateTime.ToString("yyyy-MM-dd");
      return a_blankValue;
    }
    /// <summary>
    /// Funkcja ToString()
    /// </summary>
    /// <param name="a_dateTime">Obiekt rozszerzany</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatTime(this DateTime a_dateTime)
    {
      return a_dateTime.FormatTime("(brak)");
    }
    /// <summary>
    /// Funkcja ToString()
    /// </summary>
    /// <param name="a_dateTime">Obiekt rozszerzany</param>
    /// <param name="a_blankValue">Wartość null</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatTime(this DateTime a_dateTime, string a_blankValue)
    {
      if (a_dateTime != DateTime.MinValue)
        return a_dateTime.ToString("HH:mm:ss");
      return a_blankValue;
    }
    /// <summary>
    /// Funkcja ToString()
    /// </summary>
    /// <param name="a_dateTime">Obiekt rozszerzany</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatDateMMDD(this DateTime a_dateTime)
    {
      return a_dateTime.FormatDateMMDD("(brak)");
    }
    /// <summary>
    /// Funkcja ToString()
    /// </summary>
    /// <param name="a_dateTime">Obiekt rozszerzany</param>
    /// <param name="a_blankValue">Wartość null</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatDateMMDD(this DateTime a_dateTime, string a_blankValue)
    {
      if (a_dateTime != DateTime.MinValue)
        return a_dateTime.ToString("MM-dd");
      return a_blankValue;
    }
    /// <summary>
    /// Funkcja ToString()
    /// </summary>
    /// <param name="a_dateTime">Obiekt rozszerzany</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatDateDMonth(this DateTime a_dateTime)
    {
      return a_dateTime.FormatDateDMonth("(brak)");
    }
    /// <summary>
    /// Funkcja ToString()
    /// </summary>
    /// <param name="a_dateTime">Obiekt rozszerzany</param>
    /// <param name="a_blankValue">Wartość null</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatDateDMonth(this DateTime a_dateTime, string a_blankValue)
    {
      // Month names come from the current culture, so the result is Polish only under a Polish
      // culture.
      if (a_dateTime != DateTime.MinValue)
        return a_dateTime.ToString("d MMMM");
      return a_blankValue;
    }
    /// <summary>
    /// Funkcja ToString()
    /// </summary>
    /// <param name="a_dateTime">Obiekt rozszerzany</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatDateDMonthAndYear(this DateTime a_dateTime)
    {
      return a_dateTime.FormatDateDMonthAndYear("(brak)");
    }
    /// <summary>
    /// Funkcja ToString()
    /// </summary>
    /// <param name="a_dateTime">Obiekt rozszerzany</param>
    /// <param name="a_blankValue">Wartość null</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatDateDMonthAndYear(this DateTime a_dateTime, string a_blankValue)
    {
      if (a_dateTime != DateTime.MinValue)
        return a_dateTime.ToString("d MMMM yyyy");
      return a_blankValue;
    }
    /// <summary>
    /// Funkcja ToString()
    /// </summary>
    /// <param name="a_dateTime">Obiekt rozszerzany</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatDateTime(this DateTime a_dateTime)
    {
      return a_dateTime.FormatDateTime("(brak)");
    }
    /// <summary>
    /// Funkcja ToString()
    /// </summary>
    /// <param name="a_dateTime">Obiekt rozszerzany</param>
    /// <param name="a_blankValue">Wartość null</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatDateTime(this DateTime a_dateTime, string a_blankValue)
    {
      if (a_dateTime != DateTime.MinValue)
        return a_dateTime.ToString("yyyy-MM-dd HH:mm:ss");
      return a_blankValue;
    }

    /// <summary>Funkcja System.DateTime.Parse(string s).</summary>
    /// <param name="a_date">Informacja do przetworzenia.</param>
    /// <param name="a_separator">Znak separatora.</param>
    /// <returns>Informacja przetworzona.</returns>
    /// <exception cref="ArgumentNullException"/>
    /// <exception cref="FormatException"/>
    public static DateTime ReadDtmYYYYMMDD(string a_date, char a_separator)
    {
      if (a_date != null)
      {
        // The separator is checked only at positions 4 and 7; the digits themselves are checked by
        // TryParseExact.
        if (a_date.Length == 10 && a_date[4] == a_separator && a_date[7] == a_separator)
        {
          // A new DateTimeFormatInfo is culture-invariant, so the rebuilt string does not depend
          // on the machine's regional settings.
          System.Globalization.DateTimeFormatInfo dtTimeInfo = new System.Globalization.DateTimeFormatInfo();
          string sep = dtTimeInfo.DateSeparator;
          dtTimeInfo.ShortDatePattern = string.Format("yyyy{0}MM{0}dd", sep);
          DateTime dt;
          // The input is rebuilt with the invariant separator, which lets any a_separator
          // character work with one fixed pattern.
          if (DateTime.TryParseExact(string.Format("{1}{0}{2}{0}{3}", sep, a_date.Substring(0, 4), a_date.Substring(5, 2), a_date.Substring(8, 2)), dtTimeInfo.ShortDatePattern, dtTimeInfo, DateTimeStyles.None, out dt))
            return dt;
        }
        // Both wrong length or separators and an invalid date such as 2021-02-30 cause a
        // FormatException.
        throw new FormatException("Niewłaściwy format daty a_date");
      }
      throw new ArgumentNullException("a_date");
    }

    /// <summary>Funkcja System.DateTime.Parse(string s).</summary>
    /// <param name="a_date">Informacja do przetworzenia.</param>
    /// <param name="a_separator">Znak separatora.</param>
    /// <param name="a_dateTime">Informacja przetworzona.</param>
    /// <returns>true, jeśli data została odczytana.</returns>
    public static bool TryReadDtmYYYYMMDD(string a_date, char a_separator, out DateTime a_dateTime)
    {
      if (a_date != null && a_date.Length == 10 && a_date[4] == a_separator && a_date[7] == a_separator)
      {
        System.Globalization.DateTimeFormatInfo dtTimeInfo = new System.Globalization.DateTimeFormatInfo();
        string sep = dtTimeInfo.DateSeparator;
        dtTimeInfo.ShortDatePattern = string.Format("yyyy{0}MM{0}dd", sep);
        return DateTime.TryParseExact(
          string.Format(
          "{1}{0}{2}{0}{3}"
          ,sep
          ,a_date.Substring(0, 4)
          ,a_date.Substring(5, 2)
          ,a_date.Substring(8, 2)
          )
          , dtTimeInfo.ShortDatePattern
          , dtTimeInfo
          , DateTimeStyles.None
          , out a_dateTime
          );
      }
      // On failure the out value is DateTime.MinValue, the same value the FormatDate methods treat
      // as blank.
      a_dateTime = DateTime.MinValue;
      return false;
    }

    /// <summary>Funkcja System.DateTime.Parse(string s).</summary>
    /// <param name="a_date">Informacja do przetworzenia.</param>
    /// <returns>Informacja przetworzona.</returns>
    /// <exception cref="ArgumentNullException"/>
    /// <exception cref="FormatException"/>
    public static DateTime ReadDtmYYYYMMDD(string a_date)
    {
      if (a_date != null)
      {
        DateTimeFormatInfo dtTimeInfo = new DateTimeFormatInfo();
        string sep = dtTimeInfo.DateSeparator;
        dtTimeInfo.ShortDatePattern = string.Format("yyyy{0}MM{0}dd", sep);
        string s = string.Empty;
        // Any character is accepted as separator as long as positions 4 and 7 match. Example:
        // "2021.03.15" and "2021/03/15" are both accepted.
        if (a_date.Length == 10 && a_date[4] == a_date[7])
        {
          s = string.Format("{1}{0}{2}{0}{3}", sep, a_date.Substring(0, 4), a_date.Substring(5, 2), a_date.Substring(8, 2));
        }
        // The eight-character compact form, such as "20210315", is also accepted.
        if (a_date.Length == 8)
        {
          s = string.Format("{1}{0}{2}{0}{3}", sep, a_date.Substring(0, 4), a_date.Substring(4, 2), a_date.Substring(6, 2));
        }
        DateTime dt;
        // For any other length s stays empty, so parsing fails.
        if (DateTime.TryParseExact(s, dtTimeInfo.ShortDatePattern, dtTimeInfo, DateTimeStyles.None, out dt))
          return dt;
        throw new FormatException("Niewłaściwy format daty a_date");
      }
      throw new ArgumentNullException("a_date");
    }

    /// <summary>Funkcja System.DateTime.Parse(string s).</summary>
    /// <param name="a_date">Informacja do przetworzenia.</param>
    /// <param name="a_dateTime">Informacja przetworzona.</param>
    /// <returns>true, jeśli data została odczytana.</returns>
    public static bool TryReadDtmYYYYMMDD(string a_date, out DateTime a_dateTime)
    {
      if (a_date != null)
      {
        DateTimeFormatInfo dtTimeInfo = new DateTimeFormatInfo();
        string sep = dtTimeInfo.DateSeparator;
        dtTimeInfo.ShortDatePattern = string.Format("yyyy{0}MM{0}dd", sep);
        string s = string.Empty;
        if (a_date.Length == 10 && a_date[4] == a_date[7])
        {
          s = string.Format("{1}{0}{2}{0}{3}", sep, a_date.Substring(0, 4), a_date.Substring(5, 2), a_date.Substring(8, 2));
        }
        if (a_date.Length == 8)
        {
          s = string.Format("{1}{0}{2}{0}{3}", sep, a_date.Substring(0, 4), a_date.Substring(4, 2), a_date.Substring(6, 2));
        }
        return DateTime.TryParseExact(s, dtTimeInfo.ShortDatePattern, dtTimeInfo, DateTimeStyles.None, out a_dateTime);
      }
      a_dateTime = DateTime.MinValue;
      return false;
    }

    /// <summary>Funkcja System.DateTime.Parse(string s).</summary>
    /// <param name="a_date">Informacja do przetworzenia.</param>
    /// <returns>Informacja przetworzona.</returns>
    /// <exception cref="ArgumentNullException"/>
    /// <exception cref="FormatException"/>
    public static DateTime ReadDtmYYMMDD(string a_date)
    {
      if (a_date != null)
      {
        if (a_date.Length == 6)
        {
          System.Globalization.DateTimeFormatInfo dtTimeInfo = new System.Globalization.DateTimeFormatInfo();
          string sep = dtTimeInfo.DateSeparator;
          // Two-digit years follow the invariant calendar's TwoDigitYearMax rule. With the default
          // of 2029, "290101" gives 2029 and "300101" gives 1930.
          dtTimeInfo.ShortDatePattern = string.Format("yy{0}MM{0}dd", sep);
          DateTime dt;
          if (DateTime.TryParseExact(string.Format("{1}{0}{2}{0}{3}", sep, a_date.Substring(0, 2), a_date.Substring(2, 2), a_date.Substring(4, 2)), dtTimeInfo.ShortDatePattern, dtTimeInfo, DateTimeStyles.None, out dt))
            return dt;
        }
        throw new FormatException("Niewłaściwy format daty a_date");
      }
      throw new ArgumentNullException("a_date");
    }

    /// <summary>Funkcja System.DateTime.Parse(string s).</summary>
    /// <param name="a_date">Informacja do przetworzenia.</param>
    /// <param name="a_dateTime">Informacja przetworzona.</param>
    /// <returns>true, jeśli data została odczytana.</returns>
    public static bool TryReadDtmYYMMDD(string a_date, out DateTime a_dateTime)
    {
      // Only exactly six characters are accepted; there is no separator form for two-digit years.
      if (a_date != null && a_date.Length == 6)
      {
        System.Globalization.DateTimeFormatInfo dtTimeInfo = new System.Globalization.DateTimeFormatInfo();
        string sep = dtTimeInfo.DateSeparator;
        dtTimeInfo.ShortDatePattern = string.Format("yy{0}MM{0}dd", sep);
        return DateTime.TryParseExact(string.Format("{1}{0}{2}{0}{3}", sep, a_date.Substring(0, 2), a_date.Substring(2, 2), a_date.Substring(4, 2)), dtTimeInfo.ShortDatePattern, dtTimeInfo, DateTimeStyles.None, out a_dateTime);
      }
      a_dateTime = DateTime.MinValue;
      return false;
    }
  }
}
