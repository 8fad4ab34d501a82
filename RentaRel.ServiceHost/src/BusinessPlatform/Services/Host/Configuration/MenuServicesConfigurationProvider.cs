/*
 * Registers an IMenuConfiguration provider for the server element; it adds no members, so all
 * behaviour comes from MenuConfigurationProvider.
 */
using System.ComponentModel.Composition;

using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;

using RentaRel.BusinessPlatform.Menu.Configuration;

namespace RentaRel.BusinessPlatform.Services.Host.Configuration
{
  [PlatformConfigMetadata(PlatformElementType.Server, typeof(IMenuConfiguration))]
  internal sealed class MenuServicesConfigurationProvider : MenuConfigurationProvider
  {
  }
}
