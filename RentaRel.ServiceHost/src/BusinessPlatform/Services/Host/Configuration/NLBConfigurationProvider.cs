/*
 * Exposes the server's services-host settings. Address is a TCP bind address built from the NLB
 * host section's port. The heartbeat liveness and interval values are read straight from the NLB
 * heartbeat section on every access.
 */
using System.ComponentModel.Composition;

using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;
using RentaRel.BusinessPlatform.Core.Infrastructure.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services;

namespace RentaRel.BusinessPlatform.Services.Host.Configuration {
  [PlatformConfigMetadata(PlatformElementType.Server, typeof(IServicesHostConfiguration))]
  internal sealed class NLBConfigurationProvider : BaseConfigurationProvider, IServicesHostConfiguration {
    #region Fields

    /// <summary>
    /// Caches Address and stays null until the first successful read.
    /// </summary>
    private string _address;

    #endregion // Fields

    #region IServicesHostConfiguration Members

    public string Address {
      // The ?? assignment is not synchronized, so concurrent first reads may each call
      // GetTcpBindAddress. A null result is not cached and is recomputed on the next read.
      get { return _address ?? (_address = ExternalAddress.GetTcpBindAddress(NlbHostConfigurationSection.Port)); }
    }

    public int HeartBeatLivness {
      get { return NlbHeartBeatConfigurationSection.Livness; }
    }

    public int HeartBeatInterval {
      get { return NlbHeartBeatConfigurationSection.IntervalInSeconds; }
    }

    #endregion // IServicesHostConfiguration Members
  }
}
