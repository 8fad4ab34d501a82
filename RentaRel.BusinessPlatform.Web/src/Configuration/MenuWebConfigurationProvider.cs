/*
 * Registers the menu configuration provider, with no changes, as the Web element's
 * IMenuConfiguration implementation.
 */
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;
using RentaRel.BusinessPlatform.Menu.Configuration;

namespace RentaRel.BusinessPlatform.Web.Configuration
{
    [PlatformConfigMetadata(PlatformElementType.Web, typeof(IMenuConfiguration))]
    internal sealed class MenuWebConfigurationProvider : MenuConfigurationProvider
    {
    }
}
