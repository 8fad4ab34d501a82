using System.Linq;
using System.Text;

namespace RentaRel.archITekt.Core.TemplateGeneration
{
  /// <summary>
  /// Shared helpers of the text template generators.
  /// </summary>
  public abstract class TextTemplateGeneratorBase
  {
    /// <summary>
    /// Turns a definition's name into a method name: letters and digits only, each word starting upper-case, and not
    /// starting with a digit.
    /// </summary>
    public static string FormatMethodName(string a_name)
    {
      var builder = new StringBuilder();
      var upper = true;
      foreach (var c in a_name ?? string.Empty)
      {
        if (!char.IsLetterOrDigit(c))
        {
          upper = true;
          continue;
        }

        builder.Append(upper ? char.ToUpperInvariant(c) : c);
        upper = false;
      }

      if (builder.Length == 0 || char.IsDigit(builder[0]))
        builder.Insert(0, '_');

      return builder.ToString();
    }
  }
}
