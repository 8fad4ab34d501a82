using System;
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.Services {
  /// <summary>
  /// Logs the errors of the devices' message loops.
  /// </summary>
  public static class LoggerHelper {
    /// <summary>
    /// The log source of the load-balanced network.
    /// </summary>
    public const string Source = "NLB";

    /// <summary>
    /// Logs an error raised in a device's loop or message handler: as an error while the device runs, as a warning
    /// once it is stopping (errors of closing sockets are expected then).
    /// </summary>
    public static void LogMessageHandlerException(object a_device, Exception a_exception, bool a_stopping) {
      if (a_stopping)
        Logger.LogWarning(Source, "{0}: error while stopping.", a_exception, a_device);
      else
        Logger.LogError(Source, "{0}: error while handling a message.", a_exception, a_device);
    }
  }
}
