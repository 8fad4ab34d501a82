/*
 * Marks a provider as the Service implementation of IAppSettingsConfiguration; its whole behaviour
 * comes from AppSettingsServicesConfigurationProviderBase.
 */
namespace RentaRel.BusinessPlatform.Workflow.Host.Configuration
{
    using RentaRel.BusinessPlatform.Core;
    using RentaRel.BusinessPlatform.Core.Configuration;

    [PlatformConfigMetadata(PlatformElementType.Service, typeof(IAppSettingsConfiguration))]
    internal sealed class AppSettingsWorkflowConfigurationProvider : AppSettingsServicesConfigurationProviderBase
    {
    }
}
