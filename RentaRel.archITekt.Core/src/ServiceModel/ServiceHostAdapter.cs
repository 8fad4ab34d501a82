using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace RentaRel.archITekt.Core.ServiceModel
{
  /// <summary>
  /// Hosts a set of WCF services, one host each, with their base addresses from the application's service model
  /// configuration. Endpoints added here go on every base address of the service implementing the contract: the
  /// default ones with the scheme's plain binding, the internal ones under "internal/" (with certificate client
  /// credentials for the services so configured).
  /// </summary>
  public sealed class ServiceHostAdapter : IDisposable
  {
    private readonly Dictionary<Type, ServiceHost> m_hosts;
    private readonly HashSet<Type> m_certificateServices = new HashSet<Type>();

    public ServiceHostAdapter(params Type[] a_serviceTypes)
    {
      m_hosts = a_serviceTypes.ToDictionary(a_type => a_type, a_type => new ServiceHost(a_type));

      // Mono's ServiceHost leaves out the service behaviours a service type carries as attributes (.NET adds them).
      foreach (var host in m_hosts)
        foreach (var behavior in host.Key.GetCustomAttributes(true).OfType<System.ServiceModel.Description.IServiceBehavior>())
          if (!host.Value.Description.Behaviors.Contains(behavior.GetType()))
            host.Value.Description.Behaviors.Add(behavior);
    }

    /// <summary>
    /// Has the internal endpoints of the service require client certificates.
    /// </summary>
    public ServiceHostAdapter ConfigureCertificateBehavior(Type a_serviceType)
    {
      m_certificateServices.Add(a_serviceType);
      return this;
    }

    public ServiceHostAdapter AddDefaultServiceEndpoints<TContract>()
    {
      return AddEndpoints(typeof(TContract), string.Empty, false);
    }

    public ServiceHostAdapter AddInternalServiceEndpoints<TContract>()
    {
      return AddEndpoints(typeof(TContract), "internal/", true);
    }

    private ServiceHostAdapter AddEndpoints(Type a_contract, string a_prefix, bool a_internal)
    {
      foreach (var host in m_hosts.Where(a_host => a_contract.IsAssignableFrom(a_host.Key)))
      {
        foreach (var baseAddress in host.Value.BaseAddresses)
        {
          var certificate = a_internal && m_certificateServices.Contains(host.Key);
          host.Value.AddServiceEndpoint(a_contract, CreateBinding(baseAddress.Scheme, certificate), a_prefix + a_contract.Name);
        }
      }

      return this;
    }

    private static Binding CreateBinding(string a_scheme, bool a_certificate)
    {
      switch (a_scheme)
      {
        case "net.tcp":
          var tcp = new NetTcpBinding(a_certificate ? SecurityMode.Transport : SecurityMode.None);
          if (a_certificate)
            tcp.Security.Transport.ClientCredentialType = TcpClientCredentialType.Certificate;
          return tcp;
        case "https":
          var https = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
          if (a_certificate)
            https.Security.Transport.ClientCredentialType = HttpClientCredentialType.Certificate;
          return https;
        default:
          return new BasicHttpBinding();
      }
    }

    /// <summary>
    /// Opens every host.
    /// </summary>
    public ServiceHostAdapter Open()
    {
      OnOwnThread(() =>
      {
        foreach (var host in m_hosts.Values)
          host.Open();
      });
      return this;
    }

    public void Dispose()
    {
      OnOwnThread(() =>
      {
        foreach (var host in m_hosts.Values)
        {
          if (host.State == CommunicationState.Opened)
            host.Close();
          else
            host.Abort();
        }
      });
    }

    /// <summary>
    /// Mono's WCF leaves an ambient transaction scope on the thread that opens or closes a host, which the caller's
    /// later database connections would join: the hosts are opened and closed on a thread of their own.
    /// </summary>
    private static void OnOwnThread(Action a_action)
    {
      Exception error = null;
      var thread = new System.Threading.Thread(() =>
      {
        try { a_action(); }
        catch (Exception e) { error = e; }
      });
      thread.Start();
      thread.Join();
      if (error != null)
        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
    }
  }
}
