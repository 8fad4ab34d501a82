// Stand-in for clrzmq's ZeroMQ.Devices.IDevice (the ZeroMQ binding is not served here).
using System;

namespace ZeroMQ.Devices
{
  /// <summary>
  /// A unit that moves messages between sockets on its own thread.
  /// </summary>
  public interface IDevice : IDisposable
  {
    bool IsRunning { get; }

    void Start();

    void Stop();

    void Close();

    void Join();
  }
}
