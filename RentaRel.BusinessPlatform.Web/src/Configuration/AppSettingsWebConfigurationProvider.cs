/*
 * Exposes the shared app-settings provider base as the Web element's IAppSettingsConfiguration,
 * adding no members of its own.
 */
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;

namespace RentaRel.BusinessPlatform.Web.Configuration
{
    [PlatformConfigMetadata(PlatformElementType.Web, typeof(IAppSettingsConfiguration))]
    internal sealed class AppSettingsWebConfigurationProvider : AppSettingsServicesConfigurationProviderBase
    {
    }
}
