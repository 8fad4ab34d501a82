using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.Configuration {
  /// <summary>
  /// The settings of a component that connects to the services host.
  /// </summary>
  public interface IComponentConfiguration : IApplicationConfiguration {
    /// <summary>
    /// Gets the endpoint of the services host (tcp://address:port).
    /// </summary>
    string ServicesHostAddress { get; }

    /// <summary>
    /// Gets how long a request waits for its response, in seconds.
    /// </summary>
    int RequestTimeout { get; }

    /// <summary>
    /// Gets how many heartbeat intervals may pass without a sign of the peer before it counts as lost.
    /// </summary>
    int HeartBeatLivness { get; }

    /// <summary>
    /// Gets the heartbeat interval, in seconds.
    /// </summary>
    int HeartBeatInterval { get; }

    /// <summary>
    /// Gets how long a task lock is held, in seconds.
    /// </summary>
    int TaskOwnershipTime { get; }
  }
}
