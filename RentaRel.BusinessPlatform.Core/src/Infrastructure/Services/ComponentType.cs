namespace RentaRel.BusinessPlatform.Core.Infrastructure.Services {
  /// <summary>
  /// The kind of a component of the load-balanced network; stored by number.
  /// </summary>
  public enum ComponentType {
    /// <summary>The services host, which runs the broker.</summary>
    Service = 0,

    /// <summary>A worker, which takes tasks from the services host.</summary>
    Worker = 1,

    /// <summary>A client (web or console), which only sends tasks.</summary>
    Devices = 2
  }
}
