using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Core.Infrastructure.Communication;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using ZeroMQ;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component {
  /// <summary>
  /// A device that handles messages by type. It receives them two ways: sent to its own in-process endpoint
  /// (served by its <see cref="Router"/>, which puts the sender's identity first among the addresses), and
  /// published by a broker for the types the device registered with it.
  /// </summary>
  public abstract class SubscriberDevice : ThreadDevice {
    #region Fields

    private readonly ZmqContext m_context;
    private readonly string m_address;
    private readonly ZmqSocket m_subscriber;
    private readonly Dictionary<Type, IMessageHandler> m_handlers = new Dictionary<Type, IMessageHandler>();

    #endregion

    #region Constructors

    protected SubscriberDevice(ZmqContext a_context, string a_address) {
      m_context = a_context;
      m_address = a_address;
      Router = a_context.CreateSocket(SocketType.ROUTER);
      m_subscriber = a_context.CreateSocket(SocketType.SUB);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the socket bound to the device's endpoint; replies sent through it go to the peer named by the
    /// envelope's first address.
    /// </summary>
    protected ZmqSocket Router { get; }

    #endregion

    #region Methods

    /// <summary>
    /// Creates a socket connected to this device's endpoint; the caller owns it.
    /// </summary>
    public ZmqSocket CreateSocketConnection() {
      var socket = m_context.CreateInternalRandomSocket(SocketType.DEALER);
      socket.Connect(m_address);
      return socket;
    }

    /// <summary>
    /// Sets the handler of a message type; a later handler for the same type replaces the earlier one.
    /// </summary>
    public void RegisterHandlerForMessage(Type a_messageType, IMessageHandler a_handler) {
      m_handlers[a_messageType] = a_handler;
    }

    /// <summary>
    /// Subscribes the device to the messages of the given types that a broker publishes on an endpoint.
    /// </summary>
    public void Subscribe(string a_publisherEndpoint, IEnumerable<Type> a_messageTypes) {
      m_subscriber.Connect(a_publisherEndpoint);
      foreach (var messageType in a_messageTypes)
        m_subscriber.Subscribe(Broker.GetTopic(messageType).Buffer);
    }

    protected override void OnStarting() {
      Router.Bind(m_address);
    }

    protected override void AddSocketToPoller(Poller poller) {
      Router.ReceiveReady += (s, e) => Dispatch(ZmqExtensions.ZmqExtensions.ToEnvelope(Router.ReceiveMessage(TimeSpan.Zero)));
      m_subscriber.ReceiveReady += (s, e) => Dispatch(ZmqExtensions.ZmqExtensions.ToEnvelope(m_subscriber.ReceiveMessage(TimeSpan.Zero).Skip(1)));
      poller.AddSocket(Router);
      poller.AddSocket(m_subscriber);
    }

    /// <summary>
    /// Hands an envelope to the handler of its message type; envelopes of other types are dropped. A handler's
    /// error is logged and the loop goes on.
    /// </summary>
    private void Dispatch(Envelope a_envelope) {
      IMessageHandler handler;
      if (!m_handlers.TryGetValue(a_envelope.Message.GetType(), out handler))
        return;

      try {
        handler.Handle(a_envelope);
      }
      catch (Exception ex) {
        LoggerHelper.LogMessageHandlerException(this, ex, !IsRunning);
      }
    }

    public override void Dispose(bool disposing) {
      if (disposing) {
        Router.Dispose();
        m_subscriber.Dispose();
      }

      base.Dispose(disposing);
    }

    #endregion
  }
}
