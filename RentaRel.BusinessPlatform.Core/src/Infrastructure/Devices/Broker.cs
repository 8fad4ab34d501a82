using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using ZeroMQ;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.Devices {
  /// <summary>
  /// Joins the network side of a process (its frontend, over tcp) with its local devices (the backend, an
  /// in-process router). Every envelope the broker passes on is also published, by message type, to the devices
  /// registered for it: frontend envelopes on one endpoint, backend envelopes on another.
  /// </summary>
  public abstract class Broker : ThreadDevice {
    #region Fields

    private readonly ZmqContext m_context;
    private readonly string m_name;
    private ZmqSocket m_frontendPublisher;
    private ZmqSocket m_backendPublisher;

    #endregion

    #region Constructors

    protected Broker(ZmqContext a_context, string a_name) {
      m_context = a_context;
      m_name = a_name;
    }

    #endregion

    #region Properties

    protected ZmqContext Context => m_context;

    /// <summary>
    /// Gets the router the local devices connect to.
    /// </summary>
    protected ZmqSocket Backend { get; private set; }

    /// <summary>
    /// Gets the socket of the network side.
    /// </summary>
    protected ZmqSocket Frontend { get; private set; }

    private string BackendEndpoint => ZmqExtensions.ZmqExtensions.GetInternalAddress(m_name);

    private string FrontendPublisherEndpoint => BackendEndpoint + ".frontend";

    private string BackendPublisherEndpoint => BackendEndpoint + ".backend";

    #endregion

    #region Methods

    /// <summary>
    /// Gets the topic frame a message type is published under.
    /// </summary>
    public static Frame GetTopic(Type a_messageType) {
      return (ZmqExtensions.ZmqExtensions.GetTypeName(a_messageType) + "|").GetFrame();
    }

    /// <summary>
    /// Creates a socket connected to the broker's backend; the caller owns it.
    /// </summary>
    public ZmqSocket CreateSocketConnection() {
      return m_context.CreateInternalSocket(SocketType.DEALER, m_name);
    }

    /// <summary>
    /// Has the broker hand the device the frontend envelopes of the given message types.
    /// </summary>
    public void RegisterSocketForFrontendMessages(SubscriberDevice a_device, IEnumerable<Type> a_messageTypes) {
      a_device.Subscribe(FrontendPublisherEndpoint, a_messageTypes);
    }

    /// <summary>
    /// Has the broker hand the device the backend envelopes of the given message types.
    /// </summary>
    public void RegisterSocketForBackendMessages(SubscriberDevice a_device, IEnumerable<Type> a_messageTypes) {
      a_device.Subscribe(BackendPublisherEndpoint, a_messageTypes);
    }

    /// <summary>
    /// Creates the network side's socket, bound or connected.
    /// </summary>
    protected abstract ZmqSocket CreateFrontend();

    /// <summary>
    /// Passes on the frames received from the network side.
    /// </summary>
    protected abstract void OnFrontendMessage(IList<Frame> a_frames);

    /// <summary>
    /// Passes on the frames received from a local device; the first frame is that device's identity.
    /// </summary>
    protected abstract void OnBackendMessage(IList<Frame> a_frames);

    protected override void OnStarting() {
      Backend = m_context.CreateSocket(SocketType.ROUTER);
      Backend.Bind(BackendEndpoint);
      m_frontendPublisher = m_context.CreateSocket(SocketType.PUB);
      m_frontendPublisher.Bind(FrontendPublisherEndpoint);
      m_backendPublisher = m_context.CreateSocket(SocketType.PUB);
      m_backendPublisher.Bind(BackendPublisherEndpoint);
      Frontend = CreateFrontend();
    }

    protected override void AddSocketToPoller(Poller poller) {
      Frontend.ReceiveReady += (s, e) => OnFrontendMessage(Frontend.ReceiveMessage(TimeSpan.Zero).ToList());
      Backend.ReceiveReady += (s, e) => OnBackendMessage(Backend.ReceiveMessage(TimeSpan.Zero).ToList());
      poller.AddSocket(Frontend);
      poller.AddSocket(Backend);
    }

    /// <summary>
    /// Publishes envelope frames to the devices registered for frontend messages of their type.
    /// </summary>
    protected void PublishFrontend(IList<Frame> a_frames) {
      Publish(m_frontendPublisher, a_frames);
    }

    /// <summary>
    /// Publishes envelope frames to the devices registered for backend messages of their type.
    /// </summary>
    protected void PublishBackend(IList<Frame> a_frames) {
      Publish(m_backendPublisher, a_frames);
    }

    /// <summary>
    /// Gets the number of address frames in front of the envelope's delimiter.
    /// </summary>
    protected static int CountAddresses(IList<Frame> a_frames) {
      for (var i = 0; i < a_frames.Count; i++) {
        if (a_frames[i].MessageSize == 0)
          return i;
      }

      return a_frames.Count;
    }

    private static void Publish(ZmqSocket a_publisher, IList<Frame> a_frames) {
      var addresses = CountAddresses(a_frames);
      if (a_frames.Count < addresses + 3)
        return;

      var message = new ZmqMessage();
      message.Append(new Frame(a_frames[addresses + 1].Buffer.Concat(new[] { (byte)'|' }).ToArray()));
      foreach (var frame in a_frames)
        message.Append(frame);
      a_publisher.SendMessage(message);
    }

    public override void Dispose(bool disposing) {
      if (disposing) {
        Frontend?.Dispose();
        Backend?.Dispose();
        m_frontendPublisher?.Dispose();
        m_backendPublisher?.Dispose();
      }

      base.Dispose(disposing);
    }

    #endregion
  }
}
