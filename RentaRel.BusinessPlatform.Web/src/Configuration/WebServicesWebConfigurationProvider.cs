/*
 * Registers, through its metadata attribute, the portal's web-services configuration provider,
 * with all members inherited from WebServicesConfigurationProviderBase.
 */
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;
using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.Web.Configuration
{
	[PlatformConfigMetadata(PlatformElementType.Portal, typeof(IWebServicesConfiguration))]
	internal sealed class WebServicesWebConfigurationProvider : WebServicesConfigurationProviderBase
	{
	}
}
