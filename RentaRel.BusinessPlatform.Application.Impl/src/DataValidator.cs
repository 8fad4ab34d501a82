using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text.RegularExpressions;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Validation.Exceptions;
using RentaRel.Framework.Composition.ServiceLocation;

namespace RentaRel.BusinessPlatform.Application.Impl
{
  /// <summary>
  /// The masks and patterns of the element's appSettings: a mask under the key "Mask:NAME" in the masked box's
  /// characters (0 a digit, 9 an optional digit, L a letter, A a letter or digit, &amp; any character, Z the
  /// IDENTITY masks' Latin letter; any other character stands for itself), a pattern under "Pattern:NAME".
  /// </summary>
  [ApplicationServiceExport]
  [PlatformServiceMetadata(PlatformElementType.Web, typeof(IDataValidator))]
  public class DataValidator : IDataValidator
  {
    private static readonly Dictionary<char, string> Sm_rules = new Dictionary<char, string>
    {
      { '0', "[0-9]" }, { '9', "[0-9]?" }, { '#', "[0-9+-]?" }, { 'L', "\\p{L}" }, { '?', "\\p{L}?" },
      { 'A', "[\\p{L}0-9]" }, { 'a', "[\\p{L}0-9]?" }, { '&', "\\S" }, { 'C', ".?" }, { 'Z', "[a-zA-Z]" }
    };

    public Dictionary<string, string> Masks { get; } = Read("Mask:");

    public Dictionary<string, string> Patterns { get; } = Read("Pattern:");

    private static Dictionary<string, string> Read(string a_prefix) =>
      ConfigurationManager.AppSettings.AllKeys.Where(k => k.StartsWith(a_prefix)).ToDictionary(k => k.Substring(a_prefix.Length), k => ConfigurationManager.AppSettings[k]);

    /// <summary>
    /// The value comes as the masked box gives it, without the mask's dashes, spaces and prompt characters.
    /// </summary>
    public void ValidateFieldValue(object a_control, string a_validation, object a_value, bool a_allowShorter)
    {
      var value = a_value?.ToString() ?? string.Empty;
      var fits = !Masks.TryGetValue(a_validation, out var mask) || Regex.IsMatch(value, "^" + Expression(mask, a_allowShorter) + "$");
      if (!fits || Patterns.TryGetValue(a_validation, out var pattern) && !Regex.IsMatch(value, "^(?:" + pattern + ")$"))
        throw new FieldValidationException(a_control as IBaseControl, Localization.InvalidValue, null);
    }

    /// <summary>
    /// The mask as a regular expression; a shorter value fits when each place after the first may be left off.
    /// </summary>
    private static string Expression(string a_mask, bool a_allowShorter)
    {
      var expression = string.Empty;
      foreach (var character in a_mask.Where(c => c != '-' && c != ' ' && c != '_').Reverse())
      {
        var place = Sm_rules.TryGetValue(character, out var rule) ? rule : Regex.Escape(character.ToString());
        expression = a_allowShorter ? "(?:" + place + expression + ")?" : place + expression;
      }
      return expression;
    }
  }
}
