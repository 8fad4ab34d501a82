using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace RentaRel.BusinessPlatform.Common {
  /// <summary>
  /// Culture helpers.
  /// </summary>
  public static partial class CultureTools {
    #region Fields

    /// <summary>
    /// One variant of a text: a culture name, a colon and the text, e.g. <c>en-US:Reports</c>.
    /// </summary>
    private static readonly Regex Sm_variant = new Regex(@"^(?<culture>[a-z]{2}(-[A-Za-z]{2,4})?):(?<text>.*)$", RegexOptions.Singleline);

    #endregion

    #region Methods

    /// <summary>
    /// Picks the current UI culture's variant of a text written in several languages as
    /// <c>pl:Raporty|en:Reports</c>: the variant of the culture's full name, else of its language,
    /// else the first one. A text that is not written so is returned as it is.
    /// </summary>
    public static string GetLocalizedString(string a_text) {
      if (string.IsNullOrEmpty(a_text)) {
        return a_text;
      }

      var variants = a_text.Split('|').Select(p => Sm_variant.Match(p)).ToList();
      if (variants.Any(m => !m.Success)) {
        return a_text;
      }

      var culture = CultureInfo.CurrentUICulture;
      var chosen = variants.FirstOrDefault(m => string.Equals(m.Groups["culture"].Value, culture.Name, System.StringComparison.OrdinalIgnoreCase))
                   ?? variants.FirstOrDefault(m => m.Groups["culture"].Value == culture.TwoLetterISOLanguageName)
                   ?? variants[0];
      return chosen.Groups["text"].Value;
    }

    /// <summary>
    /// The current culture's pattern for a text format.
    /// </summary>
    public static string GetCorrectDateTimeFormat(Controls.WebControls.WebControlCore.TextFormat a_format = Controls.WebControls.WebControlCore.TextFormat.Date_format) {
      return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
    }

    #endregion
  }
}
