// Stands in for BaseLib's data source information (BaseLib.DataSource): the client endpoints of the process, read here
// from the system.serviceModel/client section of its configuration file.
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.ServiceModel.Configuration;

namespace BaseLib.DataSource {
  /// <summary>
  /// A configured client endpoint.
  /// </summary>
  public class ClientEndpoint {
    public string Name { get; set; }
    public string Address { get; set; }
  }

  /// <summary>
  /// The data sources and web service endpoints the process is configured with.
  /// </summary>
  public class DbSourceInfo {
    private static IEnumerable<ChannelEndpointElement> Endpoints =>
      (ConfigurationManager.GetSection("system.serviceModel/client") as ClientSection)?.Endpoints.Cast<ChannelEndpointElement>()
      ?? Enumerable.Empty<ChannelEndpointElement>();

    public IEnumerable<string> GetClientEndpointNames() {
      return Endpoints.Select(e => e.Name).ToList();
    }

    /// <summary>The endpoint of the name; null when none is configured.</summary>
    public ClientEndpoint GetClientEndpoint(string a_name) {
      var endpoint = Endpoints.FirstOrDefault(e => e.Name == a_name);
      return endpoint == null ? null : new ClientEndpoint { Name = endpoint.Name, Address = endpoint.Address?.ToString() };
    }
  }
}
