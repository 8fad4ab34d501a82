using System.Collections.Generic;
using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.Application.Contracts.Configuration
{
  /// <summary>
  /// The languages the application is offered in.
  /// </summary>
  public interface IApplicationLocalizationLanguageConfiguration : IApplicationConfiguration
  {
    /// <summary>
    /// Gets the culture names of the languages offered.
    /// </summary>
    IEnumerable<string> GetAvailableLanguages();

    /// <summary>
    /// Gets the culture name of the language used when none is chosen.
    /// </summary>
    string GetDefaultLanguage();
  }
}
