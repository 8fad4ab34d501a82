using System.Collections.Generic;
using System.ServiceModel;

namespace RentaRel.BusinessPlatform.Common.Web.Services {
  /// <summary>
  /// Tells clients of the site the web service endpoints the platform is configured with.
  /// </summary>
  [ServiceContract]
  public interface IWcfConfigService {
    /// <summary>The names of the configured client endpoints.</summary>
    [OperationContract]
    IEnumerable<string> GetClientEndpoints();

    /// <summary>The address of the named client endpoint.</summary>
    [OperationContract]
    string GetServiceAddress(string endpoint);
  }
}
