/*
 * Offers the server a single localization language, the calling thread's UI culture name. That
 * name is returned both as the only available language and as the default, so the two always
 * match.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Application.Contracts.Configuration;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;

namespace RentaRel.BusinessPlatform.Web.Configuration
{
  [PlatformConfigMetadata(PlatformElementType.Server, typeof(IApplicationLocalizationLanguageConfiguration))]
  internal sealed class ApplicationLocalizationLanguageServicesConfigurationProvider : IApplicationLocalizationLanguageConfiguration
  {
    /// <summary>
    /// Builds a new one-element array on each call, using the culture current at call time.
    /// </summary>
    public IEnumerable<string> GetAvailableLanguages()
    {
      return new[] {CultureInfo.CurrentUICulture.Name};
    }

    public string GetDefaultLanguage()
    {
      return CultureInfo.CurrentUICulture.Name;
    }
  }
}
