/*
 * Registers the application localization language provider, unchanged, as the
 * IApplicationLocalizationLanguageConfiguration implementation for the Web platform element, so
 * all behaviour comes from the base class.
 */
using RentaRel.BusinessPlatform.Application.Contracts.Configuration;
using RentaRel.BusinessPlatform.Application.Impl.Configuration;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;

namespace RentaRel.BusinessPlatform.Web.Configuration
{
    [PlatformConfigMetadata(PlatformElementType.Web, typeof (IApplicationLocalizationLanguageConfiguration))]
    internal sealed class ApplicationLocalizationLanguageWebConfigurationProvider :
        ApplicationLocalizationLanguageConfigurationProvider
    {
    }
}
