using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using ZeroMQ;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.Devices.ServicesHost {
  /// <summary>
  /// Hands every envelope sent to its endpoint on to each registered component, through the services host broker.
  /// </summary>
  public sealed class DistributorDevice : SubscriberDevice {
    /// <summary>
    /// The name of the device's in-process endpoint.
    /// </summary>
    public const string Name = "inproc://DistributorDevice";

    private readonly ZmqSocket m_broker;
    private readonly IRegisteredComponentsService m_registeredComponentsService;

    public DistributorDevice(ZmqContext a_context, ServicesHostBroker a_broker, IRegisteredComponentsService a_registeredComponentsService)
      : base(a_context, Name) {
      // The device owns this connection and disposes it in Dispose.
      m_broker = a_broker.CreateSocketConnection();
      m_registeredComponentsService = a_registeredComponentsService;
    }

    protected override void AddSocketToPoller(Poller poller) {
      // Replaces the base polling: the subscriber socket is not polled and no registered handlers
      // run. The sender's addresses are dropped.
      Router.ReceiveReady += (s, e) => Distribute(ZmqExtensions.ZmqExtensions.ToEnvelope(Router.ReceiveMessage(System.TimeSpan.Zero)).Message);
      poller.AddSocket(Router);
    }

    private void Distribute(Message a_message) {
      foreach (var component in m_registeredComponentsService.Components) {
        // A new envelope for each component keeps addresses from piling up: three components give
        // three envelopes with one address each, and no components send nothing.
        var envelope = new Envelope(a_message);
        envelope.AddAddress(component.Address.GetFrame());
        m_broker.SendEnvelope(envelope);
      }
    }

    public override void Dispose(bool disposing) {
      if (disposing)
        m_broker.Dispose();

      base.Dispose(disposing);
    }

    public override string ToString() {
      return nameof(DistributorDevice);
    }
  }
}
