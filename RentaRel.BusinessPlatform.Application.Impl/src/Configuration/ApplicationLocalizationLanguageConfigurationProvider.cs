using System.Collections.Generic;
using System.Globalization;
using RentaRel.BusinessPlatform.Application.Contracts.Configuration;

namespace RentaRel.BusinessPlatform.Application.Impl.Configuration
{
  /// <summary>
  /// The languages an element offers: the UI culture it runs in, which is also the default.
  /// </summary>
  public abstract class ApplicationLocalizationLanguageConfigurationProvider : IApplicationLocalizationLanguageConfiguration
  {
    public virtual IEnumerable<string> GetAvailableLanguages() => new[] { GetDefaultLanguage() };

    public virtual string GetDefaultLanguage() => CultureInfo.CurrentUICulture.Name;
  }
}
