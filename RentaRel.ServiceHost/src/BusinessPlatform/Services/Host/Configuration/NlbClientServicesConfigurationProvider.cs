/*
 * Registers an IComponentConfiguration provider for the server element, inheriting all behaviour
 * from ClientConfigurationProvider; unlike its sibling providers it is not sealed.
 */
using System.ComponentModel.Composition;

using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;
using RentaRel.BusinessPlatform.Core.Infrastructure.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Configuration;

namespace RentaRel.BusinessPlatform.Services.Host.Configuration
{
  [PlatformConfigMetadata(PlatformElementType.Server, typeof(IComponentConfiguration))]
  internal class NLBClientServicesConfigurationProvider : ClientConfigurationProvider
  {
  }
}
