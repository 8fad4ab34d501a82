using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Core.Infrastructure.Configuration;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using ZeroMQ;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component {
  /// <summary>
  /// The broker of a component (worker or client): connects to the services host under the component's address
  /// and passes everything its local devices send on to it, with the sending socket's identity as an address so
  /// that replies find their way back. Envelopes from the services host that carry an address go to that local
  /// socket.
  /// </summary>
  public class ComponentBroker : Broker {
    /// <summary>
    /// The name of the in-process endpoint the component's devices and senders connect to.
    /// </summary>
    public const string Name = "ComponentBroker";

    private readonly IComponentConfiguration m_configuration;
    private readonly IComponentInfoService m_componentInfoService;

    public ComponentBroker(ZmqContext a_context, IComponentConfiguration a_configuration, IComponentInfoService a_componentInfoService)
      : base(a_context, Name) {
      m_configuration = a_configuration;
      m_componentInfoService = a_componentInfoService;
    }

    protected override ZmqSocket CreateFrontend() {
      var socket = Context.CreateSocket(SocketType.DEALER);
      socket.Identity = m_componentInfoService.ComponentInfo.Address.GetFrame().Buffer;
      socket.Connect(m_configuration.ServicesHostAddress);
      return socket;
    }

    protected override void OnFrontendMessage(IList<Frame> a_frames) {
      if (CountAddresses(a_frames) > 0)
        Backend.SendMessage(new ZmqMessage(a_frames));

      PublishFrontend(a_frames);
    }

    protected override void OnBackendMessage(IList<Frame> a_frames) {
      Frontend.SendMessage(new ZmqMessage(a_frames));
      PublishBackend(a_frames.Skip(1).ToList());
    }

    public override string ToString() {
      return nameof(ComponentBroker);
    }
  }
}
