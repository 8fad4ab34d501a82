// Stand-in for clrzmq's ZeroMQ.SocketType (the ZeroMQ binding is not served here; NetMQ does the work).
namespace ZeroMQ
{
  /// <summary>
  /// The kinds of socket the platform creates.
  /// </summary>
  public enum SocketType
  {
    REQ,
    REP,
    DEALER,
    ROUTER,
    PUB,
    SUB,
    PUSH,
    PULL
  }
}
