/*
 * Marks a provider as the Service implementation of IConnectionStringsConfiguration; its whole
 * behaviour is inherited from ConnectStringConfigurationProviderBase.
 */
namespace RentaRel.BusinessPlatform.Workflow.Host.Configuration
{
    using RentaRel.BusinessPlatform.Core;
    using RentaRel.BusinessPlatform.Core.Configuration;

    [PlatformConfigMetadata(PlatformElementType.Service, typeof(IConnectionStringsConfiguration))]
    internal sealed class ConnectionStringsWorkflowConfigurationProvider : ConnectStringConfigurationProviderBase
    {
    }
}
