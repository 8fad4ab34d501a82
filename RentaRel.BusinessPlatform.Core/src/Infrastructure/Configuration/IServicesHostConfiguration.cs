using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.Configuration {
  /// <summary>
  /// The settings of the services host's broker.
  /// </summary>
  public interface IServicesHostConfiguration : IApplicationConfiguration {
    /// <summary>
    /// Gets the endpoint the broker listens on (tcp://*:port).
    /// </summary>
    string Address { get; }

    /// <summary>
    /// Gets how many heartbeat intervals may pass without a sign of a component before it counts as lost.
    /// </summary>
    int HeartBeatLivness { get; }

    /// <summary>
    /// Gets the heartbeat interval, in seconds.
    /// </summary>
    int HeartBeatInterval { get; }
  }
}
