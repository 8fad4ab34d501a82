using System.Globalization;

namespace RentaRel.BusinessPlatform.Application.Contracts
{
  /// <summary>
  /// A language the application is used in, known by its culture name.
  /// </summary>
  public sealed class Language
  {
    private Language(CultureInfo a_culture)
    {
      Culture = a_culture;
    }

    public CultureInfo Culture { get; }

    public string TwoLetterIsoLanguageName => Culture.TwoLetterISOLanguageName;

    /// <summary>
    /// The language of a culture name ("pl", "en-GB").
    /// </summary>
    public static Language GetLanguage(string a_name) => new Language(CultureInfo.GetCultureInfo(a_name));
  }

  /// <summary>
  /// The language the current user works in.
  /// </summary>
  public interface IApplicationLocalizationContext
  {
    /// <summary>
    /// The user's language, or null when none is known yet (e.g. before signing in).
    /// </summary>
    Language CurrentLanguage { get; }
  }
}
