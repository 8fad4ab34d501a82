// Stands in for RentaRel.archITekt.Core.License.Architekt.ArchitektComponents, the licensed components.
namespace RentaRel.archITekt.Core.License.Architekt {
  /// <summary>
  /// The platform components a licence can allow to start.
  /// </summary>
  public enum ArchitektComponents {
    /// <summary>The business platform web site.</summary>
    Web,
    /// <summary>The service hosts (workflow host).</summary>
    ServiceHost,
    /// <summary>The document services host.</summary>
    VDS
  }
}
