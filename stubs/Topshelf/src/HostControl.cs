// Stand-in for Topshelf's HostControl, HostStartContext and HostStopContext: what a service's
// callbacks get to talk back to the host.
using System;

namespace Topshelf {
  /// <summary>
  /// Lets a running service talk to its host.
  /// </summary>
  public interface HostControl {
    /// <summary>
    /// Asks the service manager for more time for the current start or stop; a console host has
    /// no time limit, so it only notes the request.
    /// </summary>
    void RequestAdditionalTime(TimeSpan a_timeRemaining);

    /// <summary>
    /// Asks the host to stop the service.
    /// </summary>
    void Stop();
  }

  /// <summary>
  /// Given to the before-start callback.
  /// </summary>
  public interface HostStartContext : HostControl {
    /// <summary>
    /// Cancels the start: the service's start callback is not called.
    /// </summary>
    void CancelStart();
  }

  /// <summary>
  /// Given to the before-stop callback.
  /// </summary>
  public interface HostStopContext : HostControl {
  }
}
