// Stands in for the version server's storage configuration, as returned by its registration.
namespace RentaRel.VersionServer.Impl.Config {
  /// <summary>
  /// The configuration of a registered version server's storage.
  /// </summary>
  public interface IVersionServerConfiguration {
  }
}
