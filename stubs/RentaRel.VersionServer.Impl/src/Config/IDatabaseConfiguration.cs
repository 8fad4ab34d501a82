// Stands in for RentaRel.VersionServer.Impl.Config.IDatabaseConfiguration, the storage of versions in a database.
// The stand-in keeps versions in a folder only, so no registration returns it.
namespace RentaRel.VersionServer.Impl.Config {
  /// <summary>
  /// A version server whose versions are kept in a database.
  /// </summary>
  public interface IDatabaseConfiguration : IVersionServerConfiguration {
  }
}
