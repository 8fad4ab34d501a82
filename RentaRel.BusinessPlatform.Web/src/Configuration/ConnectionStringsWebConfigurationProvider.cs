/*
 * Exposes the shared connection-string provider base as the Web element's
 * IConnectionStringsConfiguration without changing any behaviour.
 */
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;

namespace RentaRel.BusinessPlatform.Web.Configuration
{
    [PlatformConfigMetadata(PlatformElementType.Web, typeof(IConnectionStringsConfiguration))]
    internal sealed class ConnectionStringsWebConfigurationProvider : ConnectStringConfigurationProviderBase
    {
    }
}
