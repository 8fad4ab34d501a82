using System;
using RentaRel.Framework.Validation.Format;

namespace RentaRel.Framework.Validation.Format {
  /// <summary>
  /// Metody rozszerzające typ obiektu System.Boolean
  /// </summary>
  public static class FBool
  {
    /// <summary>
    /// Funkcja ToString()
    /// </summary>
    /// <param name="a_value">Obiekt rozszerzany</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatBool(this bool a_value)
    {
      // The default labels are the Polish words for yes and no.
      return a_value.FormatBool("tak", "nie");
    }

    /// <summary>
    /// Funkcja ToString()
    /// </summary>
    /// <param name="a_value">Obiekt rozszerzany</param>
    /// <param name="a_trueValue">Wartość true</param>
    /// <param name="a_falseValue">Wartość false</param>
    /// <returns>Stringowa reprezentacja obiektu rozszerzanego</returns>
    public static string FormatBool(this bool a_value, string a_trueValue, string a_falseValue)
    {
      if (!a_value)
        return a_falseValue;
      return a_trueValue;
    }
    /// <summary>
    /// Odczyta wartość zmiennej jako bool, jeśli nie zapewni pokrycie to ToString() to wyrzuci wyjątek.
    /// </summary>
    /// <param name="a_value">Zmienna do odczytania</param>
    /// <returns>bool</returns>
    public static bool ReadBool(object a_value)
    {
      if (a_value != null)
      {
        // Upper-casing makes the comparisons case-insensitive. This overload does not trim, so "
        // 1" causes an exception, while the overload with a default accepts it.
        var value = a_value.ToString().ToUpper(System.Globalization.CultureInfo.CurrentCulture);
        // "N" means false, but no other letter besides "Y" and "T" means true. Any unrecognised
        // text, and null, causes an ArgumentException.
        if (value == "1" || value == "T" || value == "Y" || value == "TRUE")
          return true;
        if (value == "0" || value == "N" || value == "FALSE")
          return false;
      }
      throw new ArgumentException("Wartość nie daje się przekształcić na bool: "+a_value);
    }
    /// <summary>
    /// Odczyta wartość zmiennej jako bool, jeśli nie zapewni pokrycie to ToString() to zwróci wartość domyślną a_default.
    /// </summary>
    /// <param name="a_value">Zmienna do odczytania</param>
    /// <param name="a_default">Wartość domyślna</param>
    /// <returns>bool</returns>
    public static bool ReadBool(object a_value, bool a_default)
    {
      if (a_value != null)
      {
        // Trimming means padded database values such as "Y " are still recognised.
        var value = a_value.ToString().ToUpper(System.Globalization.CultureInfo.CurrentCulture).Trim();
        if (value == "1" || value == "T" || value == "Y" || value == "TRUE")
          return true;
        if (value == "0" || value == "N" || value == "FALSE")
          return false;
      }
      // Null and unrecognised text both return a_default without throwing.
      return a_default;
    }
  }
}
