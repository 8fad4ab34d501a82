// Stands in for VTS2.Base.DataSource's store of web service client endpoints (read from the client section of the
// application's service model configuration).
using System;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;

namespace VTS2.Base.DataSource {
  public static class QuavazoConfigWcfClientInfoPersister {
    /// <summary>
    /// Gets the binding and address of the client endpoint of the name.
    /// </summary>
    public static WcfClientEndpoint GetEndp(string a_endpointName) {
      var client = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");
      foreach (ChannelEndpointElement endpoint in client?.Endpoints ?? new ChannelEndpointElementCollection()) {
        if (endpoint.Name != a_endpointName)
          continue;

        var bindings = (BindingsSection)ConfigurationManager.GetSection("system.serviceModel/bindings");
        var collection = bindings[endpoint.Binding];
        var binding = (Binding)Activator.CreateInstance(collection.BindingType);
        foreach (var configured in collection.ConfiguredBindings) {
          if (configured.Name == endpoint.BindingConfiguration)
            configured.ApplyConfiguration(binding);
        }
        return new WcfClientEndpoint(binding, endpoint.Address);
      }

      throw new InvalidOperationException(string.Format("There is no client endpoint '{0}'.", a_endpointName));
    }
  }

  /// <summary>
  /// The binding and address of a client endpoint.
  /// </summary>
  public sealed class WcfClientEndpoint {
    public WcfClientEndpoint(Binding a_binding, Uri a_uri) {
      Binding = a_binding;
      Uri = a_uri;
    }

    public Binding Binding { get; }

    public Uri Uri { get; }
  }
}
