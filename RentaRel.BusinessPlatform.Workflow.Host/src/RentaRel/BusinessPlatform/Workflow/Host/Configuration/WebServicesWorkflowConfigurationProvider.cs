/*
 * Marks a provider as the Service implementation of IWebServicesConfiguration; its whole behaviour
 * is inherited from WebServicesConfigurationProviderBase.
 */
namespace RentaRel.BusinessPlatform.Workflow.Host.Configuration
{
    using RentaRel.BusinessPlatform.Core;
    using RentaRel.BusinessPlatform.Core.Configuration;

    [PlatformConfigMetadata(PlatformElementType.Service, typeof(IWebServicesConfiguration))]
    internal sealed class WebServicesWorkflowConfigurationProvider : WebServicesConfigurationProviderBase
    {
    }
}
