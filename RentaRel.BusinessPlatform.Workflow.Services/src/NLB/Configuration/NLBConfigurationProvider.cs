/*
 * Supplies NLB settings from two configuration sections to the platform's configuration
 * interfaces. The base class loads the heartbeat section and the host section into fields when
 * each provider is created. The client provider turns the host section into a TCP connect address
 * and passes the heartbeat values through. The worker provider exposes only the worker name. The
 * client workflow provider adds nothing of its own.
 */
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;
using RentaRel.BusinessPlatform.Core.Infrastructure.Configuration;
using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Configuration
{
    public abstract class BaseConfigurationProvider
    {
        private const string HeartBeatConfig = "NLBHeartBeat";
        private const string HostConfig = "NLBHost";
        
        protected BaseConfigurationProvider()
        {

        }

        /// <summary>
        /// Field initializers run before any constructor body, so both sections are loaded as soon
        /// as a derived provider is created.
        /// </summary>
        protected readonly NLBHeartBeatConfigurationSection NlbHeartBeatConfigurationSection =
            ConfigurationLoader.GetSection<NLBHeartBeatConfigurationSection>(HeartBeatConfig, true);

        protected readonly NLBHostConfigurationSection NlbHostConfigurationSection =
            ConfigurationLoader.GetSection<NLBHostConfigurationSection>(HostConfig, true);
    }

    /// <summary>
    /// Base for client-side providers; NLBClientWorkflowConfigurationProvider is the concrete one.
    /// </summary>
    public abstract class ClientConfigurationProvider : BaseConfigurationProvider, IComponentConfiguration, IApplicationConfiguration
    {
        protected ClientConfigurationProvider()
        {

        }

        private string _tcpClientAddress;

        /// <summary>
        /// The address is built on first read and cached in _tcpClientAddress, so later changes to
        /// the host section are not seen. If GetTcpConnectAddress returns null, nothing is cached
        /// and it is rebuilt on the next read.
        /// </summary>
        public virtual string ServicesHostAddress =>
            _tcpClientAddress ?? (_tcpClientAddress = RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.ExternalAddress.GetTcpConnectAddress(NlbHostConfigurationSection.Address, NlbHostConfigurationSection.Port));

        /// <summary>
        /// These properties read the section on every access. The section itself holds seconds for
        /// the timeout, interval and ownership time.
        /// </summary>
        public int RequestTimeout => NlbHeartBeatConfigurationSection.RequestTimeoutInSeconds;
        public int HeartBeatLivness => NlbHeartBeatConfigurationSection.Livness;
        public int HeartBeatInterval => NlbHeartBeatConfigurationSection.IntervalInSeconds;

        public int TaskOwnershipTime => NlbHeartBeatConfigurationSection.TaskOwnershipTimeInSeconds;
    }

    [PlatformConfigMetadata(PlatformElementType.Worker, typeof(IWorkerConfiguration))]
    internal class NLBWorkerConfigurationProvider : BaseConfigurationProvider, IWorkerConfiguration, IApplicationConfiguration
    {
        public string WorkerName
        {
            get
            {
                // An empty worker name is reported as null, so callers only need to check for
                // null. For example, WorkerName="" returns null.
                if (!string.IsNullOrEmpty(NlbHostConfigurationSection.WorkerName))
                    return NlbHostConfigurationSection.WorkerName;

                return null;
            }
        }
    }

    [PlatformConfigMetadata(PlatformElementType.Console, typeof (IComponentConfiguration))]
    internal class NLBClientWorkflowConfigurationProvider : ClientConfigurationProvider
    {
    }
}
