using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Core.Infrastructure.Configuration;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices;
using ZeroMQ;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.Devices.ServicesHost {
  /// <summary>
  /// The broker of the services host: listens for the components over tcp. What the components send is published
  /// to the host's devices, the first address being the sending component. What the host's devices send to an
  /// address goes to that component; every envelope of the devices is published to the devices registered for
  /// backend messages too.
  /// </summary>
  public class ServicesHostBroker : Broker {
    /// <summary>
    /// The name of the in-process endpoint the host's devices connect to.
    /// </summary>
    public const string Name = "ServicesHostBroker";

    private readonly IServicesHostConfiguration m_configuration;

    public ServicesHostBroker(ZmqContext a_context, IServicesHostConfiguration a_configuration)
      : base(a_context, Name) {
      m_configuration = a_configuration;
    }

    protected override ZmqSocket CreateFrontend() {
      var socket = Context.CreateSocket(SocketType.ROUTER);
      socket.Bind(m_configuration.Address);
      return socket;
    }

    protected override void OnFrontendMessage(IList<Frame> a_frames) {
      PublishFrontend(a_frames);
    }

    protected override void OnBackendMessage(IList<Frame> a_frames) {
      // The identity of the host's sending socket is not an address of the network.
      var frames = a_frames.Skip(1).ToList();
      if (CountAddresses(frames) > 0)
        Frontend.SendMessage(new ZmqMessage(frames));

      PublishBackend(frames);
    }

    public override string ToString() {
      return nameof(ServicesHostBroker);
    }
  }
}
