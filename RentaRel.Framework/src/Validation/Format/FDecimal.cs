using System;
using System.Globalization;
using RentaRel.Framework.Validation.Format;

namespace RentaRel.Framework.Validation.Format {
  /// <summary>
  /// Metody rozszerzające typ obiektu System.Decimal
  /// </summary>
  public static class FDecimal
  {
    private static readonly NumberFormatInfo Sm_formatDecimal;
    private static readonly NumberFormatInfo Sm_formatNumberWithSpaces;
    private static readonly NumberFormatInfo Sm_formatCurrencyWithDigits;
    private static readonly NumberFormatInfo Sm_formatCurrencyWithoutDigits;
    private static readonly NumberFormatInfo Sm_formatCurrencyWithDigitsWithoutGroups;
    private static readonly NumberFormatInfo Sm_formatCurrencyWithoutDigitsWithoutGroups;

    static FDecimal()
    {
      // The installed UI culture only sets the defaults; the separators changed below replace its
      // settings.
      CultureInfo cultureInfo = CultureInfo.InstalledUICulture;
      // Each format is a clone because changing the culture's own NumberFormat would affect other
      // code, or would throw if it is read-only.
      Sm_formatDecimal = (NumberFormatInfo)cultureInfo.NumberFormat.Clone();
      Sm_formatDecimal.NumberDecimalSeparator = ",";
      // There are no group separators, so the same format can parse text such as "1234,5" made by
      // ReadDecimal.
      Sm_formatDecimal.NumberGroupSeparator = string.Empty;

      Sm_formatNumberWithSpaces = (NumberFormatInfo)cultureInfo.NumberFormat.Clone();
      Sm_formatNumberWithSpaces.NumberGroupSeparator = " ";
      Sm_formatNumberWithSpaces.NumberGroupSizes = new[] { 3 };
      Sm_formatNumberWithSpaces.NumberDecimalDigits = 2;
      Sm_formatNumberWithSpaces.NumberDecimalSeparator = ",";

      Sm_formatCurrencyWithDigits = (NumberFormatInfo)cultureInfo.NumberFormat.Clone();
      // The currency formats group with dots and use a comma for decimals, for example 1234567.891
      // becomes "1.234.567,89".
      Sm_formatCurrencyWithDigits.CurrencyGroupSeparator = ".";
      Sm_formatCurrencyWithDigits.CurrencyGroupSizes = new[] { 3 };
      Sm_formatCurrencyWithDigits.CurrencyDecimalDigits = 2;
      Sm_formatCurrencyWithDigits.CurrencyDecimalSeparator = ",";
      // The symbol is empty, so "C" gives only the number; FormatCurrency trims the space left by
      // the currency pattern.
      Sm_formatCurrencyWithDigits.CurrencySymbol = string.Empty;
      Sm_formatCurrencyWithoutDigits = (NumberFormatInfo)cultureInfo.NumberFormat.Clone();
      Sm_formatCurrencyWithoutDigits.CurrencyGroupSeparator = ".";
      Sm_formatCurrencyWithoutDigits.CurrencyGroupSizes = new[] { 3 };
      Sm_formatCurrencyWithoutDigits.CurrencyDecimalDigits = 0;
      Sm_formatCurrencyWithoutDigits.CurrencyDecimalSeparator = ",";
      Sm_formatCurrencyWithoutDigits.CurrencySymbol = string.Empty;

      Sm_formatCurrencyWithDigitsWithoutGroups = (NumberFormatInfo)cultureInfo.NumberFormat.Clone();
      Sm_formatCurrencyWithDigitsWithoutGroups.CurrencyGroupSeparator = string.Empty;
      Sm_formatCurrencyWithDigitsWithoutGroups.CurrencyDecimalDigits = 2;
      Sm_formatCurrencyWithDigitsWithoutGroups.CurrencyDecimalSeparator = ",";
      Sm_formatCurrencyWithDigitsWithoutGroups.CurrencySymbol = string.Empty;
      Sm_formatCurrencyWithoutDigitsWithoutGroups = (NumberFormatInfo)cultureInfo.NumberFormat.Clone();
      Sm_formatCurrencyWithoutDigitsWithoutGroups.CurrencyGroupSeparator = string.Empty;
      Sm_formatCurrencyWithoutDigitsWithoutGroups.CurrencyDecimalDigits = 0;
      Sm_formatCurrencyWithoutDigitsWithoutGroups.CurrencyDecimalSeparator = ",";
      Sm_formatCurrencyWithoutDigitsWithoutGroups.CurrencySymbol = string.Empty;
    }

    /// <summary>
    /// Funkcja ToString()
    /// </summary>
    /// <param name="a_value">Obiekt rozszerzany</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatDecimal(this decimal a_value)
    {
      return FormatDecimal(a_value, "(brak)");
    }
    /// <summary>
    /// Funkcja ToString()
    /// </summary>
    /// <param name="a_value">Obiekt rozszerzany</param>
    /// <param name="a_blankValue">Wartość null</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatDecimal(this decimal a_value, string a_blankValue)
    {
      // decimal.MinValue stands for "no value" and is shown as a_blankValue.
      if (a_value != decimal.MinValue)
        return a_value.ToString("G", Sm_formatDecimal);
      return a_blankValue;
    }
    /// <summary>
    /// Funkcja ToString("N")
    /// </summary>
    /// <param name="a_value">Obiekt rozszerzany</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatNumberWithSpaces(this decimal a_value)
    {
      return a_value.ToString("N", Sm_formatNumberWithSpaces);
    }
    /// <summary>
    /// Funkcja ToString("N")
    /// </summary>
    /// <param name="a_value">Obiekt rozszerzany</param>
    /// <param name="a_digits">Rozdzajność reprezentacji</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatNumberWithSpaces(this decimal a_value, int a_digits)
    {
      NumberFormatInfo format = (NumberFormatInfo)Sm_formatNumberWithSpaces.Clone();
      // The digit count is set on a private copy, so the shared static format is never changed.
      format.NumberDecimalDigits = a_digits;
      string result = a_value.ToString("N", format);
      return result;
    }
    /// <summary>
    /// Funkcja ToString("N")
    /// </summary>
    /// <param name="a_value">Obiekt rozszerzany</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatNumberWithSpacesOrBlank(this decimal a_value)
    {
      if (a_value != decimal.MinValue)
        return FormatNumberWithSpaces(a_value);
      return string.Empty;
    }
    /// <summary>
    /// Funkcja ToString("N")
    /// </summary>
    /// <param name="a_value">Obiekt rozszerzany</param>
    /// <param name="a_digits">Rozdzajność reprezentacji</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatNumberWithSpacesOrBlank(this decimal a_value, int a_digits)
    {
      if (a_value != decimal.MinValue)
        return FormatNumberWithSpaces(a_value, a_digits);
      return string.Empty;
    }
    /// <summary>
    /// Funkcja ToString("C")
    /// </summary>
    /// <param name="a_value">Obiekt rozszerzany</param>
    /// <param name="a_withDigits">Z cyframi po przecinku</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatCurrency(this decimal a_value, bool a_withDigits)
    {
      return a_value.FormatCurrency(a_withDigits, false);
    }
    /// <summary>
    /// Funkcja ToString("C")
    /// </summary>
    /// <param name="a_value">Obiekt rozszerzany</param>
    /// <param name="a_withDigits">Z cyframi po przecinku</param>
    /// <param name="a_groups">Wartości wyświetlane z separatorami grup</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatCurrency(this decimal a_value, bool a_withDigits, bool a_groups)
    {
      NumberFormatInfo numberFormatInfo;
      if (a_withDigits)
        numberFormatInfo = a_groups ? Sm_formatCurrencyWithDigits : Sm_formatCurrencyWithDigitsWithoutGroups;
      else
        numberFormatInfo = a_groups ? Sm_formatCurrencyWithoutDigits : Sm_formatCurrencyWithoutDigitsWithoutGroups;
      // Negative values follow the culture's CurrencyNegativePattern, which may use parentheses
      // instead of a minus sign.
      return a_value.ToString("C", numberFormatInfo).Trim();
    }
    /// <summary>
    /// Odczytuje wartość stringową jako decimal używając formatu a'la polski. Jeśli coś idzie nie tak używa w zastępstwie a_default.
    /// </summary>
    /// <param name="a_number">Zmienna do odczytania</param>
    /// <param name="a_default">Wartość domyślna</param>
    /// <returns>Gotowy decimal</returns>
    public static decimal ReadDecimal(string a_number, decimal a_default)
    {
      decimal dec;
      if (
        !string.IsNullOrEmpty(a_number) &&
        decimal.TryParse(
          a_number.Replace('.', ','), NumberStyles.Number, Sm_formatDecimal, out dec))
        return dec;
      return a_default;
    }
    /// <summary>
    /// Odczytuje wartość a'la polską jako decimal używając formatu a'la polski. Jeśli coś idzie nie tak używa w zastępstwie a_default.
    /// </summary>
    /// <param name="a_input">Zmienna do odczytania</param>
    /// <param name="a_default">Wartość domyślna</param>
    /// <returns>Gotowy decimal</returns>
    public static decimal ReadDecimal(object a_input, decimal a_default)
    {
      if (a_input != null)
      {
        // Decimals are returned unchanged and strings use the Polish-style parsing; other numeric
        // types are converted directly.
        if (a_input is decimal)
          return (decimal)a_input;
        if (a_input is string)
          return ReadDecimal((string)a_input, a_default);
        if (a_input is IConvertible)
        {
          // Overflow or a failed conversion, such as double.NaN or a bool, returns a_default
          // instead of throwing.
          try { return ((IConvertible)a_input).ToDecimal(Sm_formatDecimal); }
          catch (Exception) { return a_default; }
        }
      }
      return a_default;
    }
  }
}
