// Stand-in for clrzmq's ZeroMQ.ZmqSocket (the ZeroMQ binding is not served here; NetMQ does the work).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using NetMQ;

namespace ZeroMQ
{
  /// <summary>
  /// A socket of one <see cref="SocketType"/>. Like any ZeroMQ socket it is used by one thread at a time.
  /// </summary>
  public class ZmqSocket : IDisposable
  {
    /// <summary>
    /// The in-process endpoints bound now. ZeroMQ lets a socket connect to an in-process endpoint before it is bound;
    /// NetMQ does not, so such a connection waits here and is made by the socket's own thread once the endpoint is bound.
    /// </summary>
    private static readonly ConcurrentDictionary<string, bool> Sm_boundInproc = new ConcurrentDictionary<string, bool>();

    /// <summary>
    /// How long a send waits for an in-process endpoint this socket connected to before it is bound.
    /// </summary>
    private static readonly TimeSpan Sm_bindWait = TimeSpan.FromSeconds(10);

    private readonly NetMQSocket m_socket;
    private readonly List<string> m_pendingConnects = new List<string>();
    private readonly List<string> m_boundEndpoints = new List<string>();
    private readonly HashSet<string> m_connectedEndpoints = new HashSet<string>();
    private bool m_connected;
    private bool m_disposed;

    internal ZmqSocket(SocketType a_socketType, NetMQSocket a_socket)
    {
      SocketType = a_socketType;
      m_socket = a_socket;
      m_socket.Options.Linger = TimeSpan.Zero;
    }

    public SocketType SocketType { get; }

    /// <summary>
    /// The identity by which a ROUTER peer addresses this socket; set it before connecting.
    /// </summary>
    public byte[] Identity
    {
      get { return m_socket.Options.Identity; }
      set { m_socket.Options.Identity = value; }
    }

    public TimeSpan Linger
    {
      get { return m_socket.Options.Linger; }
      set { m_socket.Options.Linger = value; }
    }

    /// <summary>
    /// Raised by <see cref="Poller.Poll(TimeSpan)"/> when a message can be received.
    /// </summary>
    public event EventHandler<SocketEventArgs> ReceiveReady;

    internal bool HasIn
    {
      get
      {
        if (m_disposed)
          return false;
        CompletePendingConnects();
        return m_socket.HasIn;
      }
    }

    internal void OnReceiveReady()
    {
      ReceiveReady?.Invoke(this, new SocketEventArgs(this));
    }

    public void Bind(string a_endpoint)
    {
      m_socket.Bind(a_endpoint);
      if (IsInproc(a_endpoint))
      {
        Sm_boundInproc[a_endpoint] = true;
        m_boundEndpoints.Add(a_endpoint);
      }
    }

    public void Connect(string a_endpoint)
    {
      // ZeroMQ lets a socket connect to one endpoint twice (a second pipe to the same peer); NetMQ refuses that for an
      // in-process endpoint, so the second connection is left out.
      if (!m_connectedEndpoints.Add(a_endpoint))
        return;

      if (IsInproc(a_endpoint) && !Sm_boundInproc.ContainsKey(a_endpoint))
      {
        m_pendingConnects.Add(a_endpoint);
        return;
      }

      m_socket.Connect(a_endpoint);
      m_connected = true;
    }

    private static bool IsInproc(string a_endpoint) => a_endpoint.StartsWith("inproc://", StringComparison.Ordinal);

    /// <summary>
    /// Makes the waiting in-process connections whose endpoints are bound by now.
    /// </summary>
    private void CompletePendingConnects()
    {
      if (m_pendingConnects.Count == 0)
        return;

      foreach (var endpoint in m_pendingConnects.Where(a_endpoint => Sm_boundInproc.ContainsKey(a_endpoint)).ToList())
      {
        m_socket.Connect(endpoint);
        m_pendingConnects.Remove(endpoint);
        m_connected = true;
      }
    }

    /// <summary>
    /// Before a send on a socket whose only peers are not bound yet, waits for one of them.
    /// </summary>
    private void WaitForPeer()
    {
      CompletePendingConnects();
      var watch = Stopwatch.StartNew();
      while (!m_connected && m_pendingConnects.Count > 0 && watch.Elapsed < Sm_bindWait)
      {
        Thread.Sleep(1);
        CompletePendingConnects();
      }
    }

    public void Disconnect(string a_endpoint)
    {
      m_connectedEndpoints.Remove(a_endpoint);
      m_socket.Disconnect(a_endpoint);
    }

    public void Subscribe(byte[] a_prefix)
    {
      ((NetMQ.Sockets.SubscriberSocket)m_socket).Subscribe(a_prefix);
    }

    public void SubscribeAll()
    {
      ((NetMQ.Sockets.SubscriberSocket)m_socket).SubscribeToAnyTopic();
    }

    /// <summary>
    /// Sends all frames of <paramref name="a_message"/> as one message.
    /// </summary>
    /// <exception cref="ZmqSocketException">The socket's only peers are in-process endpoints that nobody bound within
    /// the wait (ZeroMQ 3 refuses such a connection).</exception>
    public void SendMessage(ZmqMessage a_message)
    {
      WaitForPeer();
      if (!m_connected && m_pendingConnects.Count > 0)
        throw new ZmqSocketException("Connection refused: nothing is bound to " + string.Join(", ", m_pendingConnects) + ".");

      var message = new NetMQMessage(a_message.Select(a_frame => a_frame.Buffer));
      m_socket.SendMultipartMessage(message);
    }

    /// <summary>
    /// Receives one message, waiting at most <paramref name="a_timeout"/>; an empty message when none came.
    /// </summary>
    public ZmqMessage ReceiveMessage(TimeSpan a_timeout)
    {
      CompletePendingConnects();
      NetMQMessage message = null;
      if (a_timeout < TimeSpan.Zero)
        a_timeout = TimeSpan.Zero;
      if (!m_socket.TryReceiveMultipartMessage(a_timeout, ref message))
        return new ZmqMessage();

      return new ZmqMessage(message.Select(a_frame => new Frame(a_frame.ToByteArray())));
    }

    /// <summary>
    /// Receives one message, waiting as long as it takes.
    /// </summary>
    public ZmqMessage ReceiveMessage()
    {
      CompletePendingConnects();
      var message = m_socket.ReceiveMultipartMessage();
      return new ZmqMessage(message.Select(a_frame => new Frame(a_frame.ToByteArray())));
    }

    public void Close()
    {
      Dispose();
    }

    public void Dispose()
    {
      if (m_disposed)
        return;
      m_disposed = true;
      foreach (var endpoint in m_boundEndpoints)
        Sm_boundInproc.TryRemove(endpoint, out _);
      m_socket.Dispose();
    }
  }
}
