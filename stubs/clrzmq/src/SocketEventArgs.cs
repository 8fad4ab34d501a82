// Stand-in for clrzmq's ZeroMQ.SocketEventArgs (the ZeroMQ binding is not served here; NetMQ does the work).
using System;

namespace ZeroMQ
{
  /// <summary>
  /// Tells which socket is ready.
  /// </summary>
  public class SocketEventArgs : EventArgs
  {
    public SocketEventArgs(ZmqSocket a_socket)
    {
      Socket = a_socket;
    }

    public ZmqSocket Socket { get; }
  }
}
