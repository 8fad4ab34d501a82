using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace RentaRel.BusinessPlatform.Lists.Filters.StandardFields {
  /// <summary>
  /// Puts the parent's id and version in place of their keywords ("@Parent", "@Version") in a filter's text or SQL.
  /// </summary>
  public class PredefinedParameters {
    /// <summary>
    /// The text with the keywords filled; for SQL the values are written as SQL literals.
    /// </summary>
    public string Fill(string a_text, object a_parentId, object a_parentVersionId, bool a_sql) {
      if (string.IsNullOrEmpty(a_text))
        return a_text;
      var text = Regex.Replace(a_text, "@(Parent|Nadrzędny)\\b", m => Literal(a_parentId, a_sql), RegexOptions.IgnoreCase);
      return Regex.Replace(text, "@(Version|Wersja)\\b", m => Literal(a_parentVersionId, a_sql), RegexOptions.IgnoreCase);
    }

    private static string Literal(object a_value, bool a_sql) {
      if (!a_sql)
        return Convert.ToString(a_value, CultureInfo.InvariantCulture);
      if (a_value == null || a_value is DBNull)
        return "NULL";
      if (a_value is int || a_value is long || a_value is short || a_value is decimal)
        return Convert.ToString(a_value, CultureInfo.InvariantCulture);
      return "'" + Convert.ToString(a_value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
    }
  }
}
