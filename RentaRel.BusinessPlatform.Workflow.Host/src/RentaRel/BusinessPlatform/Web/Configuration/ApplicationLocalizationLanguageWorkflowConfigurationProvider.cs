/*
 * Reports the current thread's UI culture as both the only available language and the default
 * language. It is marked as the Service provider for
 * IApplicationLocalizationLanguageConfiguration.
 */
namespace RentaRel.BusinessPlatform.Web.Configuration
{
    using RentaRel.BusinessPlatform.Application.Contracts.Configuration;
    using System.Collections.Generic;
    using System.Globalization;
    using RentaRel.BusinessPlatform.Core.Configuration;
    using RentaRel.BusinessPlatform.Core;

    [PlatformConfigMetadata(PlatformElementType.Service, typeof(IApplicationLocalizationLanguageConfiguration))]
    internal sealed class ApplicationLocalizationLanguageWorkflowConfigurationProvider : IApplicationLocalizationLanguageConfiguration
    {
        /// <summary>
        /// The culture is read on each call, so a later change to CurrentUICulture changes the
        /// result. The list always holds exactly one name, such as "pl-PL".
        /// </summary>
        public IEnumerable<string> GetAvailableLanguages()
        {
            return new[] { CultureInfo.CurrentUICulture.Name };
        }

        public string GetDefaultLanguage()
        {
            return CultureInfo.CurrentUICulture.Name;
        }
    }
}
