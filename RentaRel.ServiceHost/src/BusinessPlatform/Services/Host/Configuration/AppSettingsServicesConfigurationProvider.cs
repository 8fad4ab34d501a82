/*
 * Registers an IAppSettingsConfiguration provider for the server element; it adds no members, so
 * all behaviour comes from AppSettingsServicesConfigurationProviderBase.
 */
using System.ComponentModel.Composition;

using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;

namespace RentaRel.BusinessPlatform.Services.Host.Configuration {
  [PlatformConfigMetadata(PlatformElementType.Server, typeof(IAppSettingsConfiguration))]
  internal sealed class AppSettingsServicesConfigurationProvider : AppSettingsServicesConfigurationProviderBase {
  }
}
