/*
 * Registers an IConnectionStringsConfiguration provider for the server element; it adds no
 * members, so all behaviour comes from ConnectStringConfigurationProviderBase.
 */
using System.ComponentModel.Composition;

using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;

namespace RentaRel.BusinessPlatform.Services.Host.Configuration
{
  [PlatformConfigMetadata(PlatformElementType.Server, typeof(IConnectionStringsConfiguration))]
  internal sealed class ConnectionStringsServicesConfigurationProvider : ConnectStringConfigurationProviderBase
  {
  }
}
