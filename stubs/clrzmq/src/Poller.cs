// Stand-in for clrzmq's ZeroMQ.Poller (the ZeroMQ binding is not served here; NetMQ does the work).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace ZeroMQ
{
  /// <summary>
  /// Waits until one of its sockets can receive and raises that socket's <see cref="ZmqSocket.ReceiveReady"/>.
  /// </summary>
  public class Poller : IDisposable
  {
    private readonly List<ZmqSocket> m_sockets = new List<ZmqSocket>();

    public Poller()
    {
    }

    public Poller(IEnumerable<ZmqSocket> a_sockets)
    {
      m_sockets.AddRange(a_sockets);
    }

    public void AddSocket(ZmqSocket a_socket)
    {
      m_sockets.Add(a_socket);
    }

    public void AddSockets(IEnumerable<ZmqSocket> a_sockets)
    {
      m_sockets.AddRange(a_sockets);
    }

    public void ClearSockets()
    {
      m_sockets.Clear();
    }

    /// <summary>
    /// Waits at most <paramref name="a_timeout"/> for a socket to become ready, raises the ready sockets' events
    /// and returns their number (0 on timeout).
    /// </summary>
    public int Poll(TimeSpan a_timeout)
    {
      var watch = Stopwatch.StartNew();
      while (true)
      {
        var ready = m_sockets.Where(a_socket => a_socket.HasIn).ToList();
        if (ready.Count > 0)
        {
          foreach (var socket in ready)
            socket.OnReceiveReady();
          return ready.Count;
        }

        if (watch.Elapsed >= a_timeout)
          return 0;

        Thread.Sleep(1);
      }
    }

    public void Dispose()
    {
      m_sockets.Clear();
    }
  }
}
