using System.Linq;

namespace RentaRel.BusinessPlatform.Common.MPA.Service.Utils
{
  /// <summary>
  /// Text helpers of the address lookups.
  /// </summary>
  public static class FormatterMpa
  {
    /// <summary>
    /// Writes a zip code the way the registry keeps it, "NN-NNN"; a value of another length is given back trimmed.
    /// </summary>
    public static string FormatZipCode(string a_zipCode)
    {
      var digits = new string((a_zipCode ?? string.Empty).Where(char.IsDigit).ToArray());
      return digits.Length == 5 ? digits.Substring(0, 2) + "-" + digits.Substring(2) : (a_zipCode ?? string.Empty).Trim();
    }

    public static bool IsNullOrWhiteSpace(this string a_value)
    {
      return string.IsNullOrWhiteSpace(a_value);
    }
  }
}
