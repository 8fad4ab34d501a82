// Stand-in for clrzmq's ZeroMQ.ZmqContext (the ZeroMQ binding is not served here; NetMQ does the work).
using System;
using NetMQ;
using NetMQ.Sockets;

namespace ZeroMQ
{
  /// <summary>
  /// Creates sockets. In-process ("inproc://") endpoints are shared by all sockets of the process.
  /// </summary>
  public class ZmqContext : IDisposable
  {
    private ZmqContext()
    {
    }

    public static ZmqContext Create()
    {
      return new ZmqContext();
    }

    public ZmqSocket CreateSocket(SocketType a_socketType)
    {
      return new ZmqSocket(a_socketType, CreateNetMQSocket(a_socketType));
    }

    private static NetMQSocket CreateNetMQSocket(SocketType a_socketType)
    {
      switch (a_socketType)
      {
        case SocketType.REQ: return new RequestSocket();
        case SocketType.REP: return new ResponseSocket();
        case SocketType.DEALER: return new DealerSocket();
        case SocketType.ROUTER: return new RouterSocket();
        case SocketType.PUB: return new PublisherSocket();
        case SocketType.SUB: return new SubscriberSocket();
        case SocketType.PUSH: return new PushSocket();
        case SocketType.PULL: return new PullSocket();
        default: throw new ArgumentOutOfRangeException(nameof(a_socketType));
      }
    }

    public void Terminate()
    {
    }

    public void Dispose()
    {
    }
  }
}
