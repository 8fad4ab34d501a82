using System.Collections.Generic;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Api.Runtime;

namespace RentaRel.archITekt.Sdo.Api {
  /// <summary>
  /// Process-wide state of the SDO engine: whether it was started, and what hosts and plug-ins
  /// registered for it before the start.
  /// </summary>
  public static class SdoEngine {
    /// <summary>
    /// Gets or sets whether the engine was started in this process.
    /// </summary>
    public static bool IsAvailable { get; set; }

    /// <summary>
    /// Gets the registry of extra loaders, runners and aggregate sources.
    /// </summary>
    public static SdoRegistry Registry { get; } = new SdoRegistry();
  }

  /// <summary>
  /// Extra transformation loaders, external runner factories and aggregate sources that the
  /// engine takes in when it starts.
  /// </summary>
  public class SdoRegistry {
    /// <summary>
    /// Gets the extra transformation loaders.
    /// </summary>
    public IList<ITransformationLoader> Loaders { get; } = new List<ITransformationLoader>();

    /// <summary>
    /// Gets the external runner factories.
    /// </summary>
    public IList<IExternalSdoRunnerFactory> RuntimeDefinitions { get; } = new List<IExternalSdoRunnerFactory>();

    /// <summary>
    /// Gets the extra aggregate sources.
    /// </summary>
    public IList<IFileBasedAggregateDescriptionSource> AggregatesSource { get; } = new List<IFileBasedAggregateDescriptionSource>();
  }
}
