// Stands in for RentaRel.VersionServer.Integration.IVersionServerRightsService, the version server's rights checks.
namespace RentaRel.VersionServer.Integration {
  /// <summary>
  /// Decides what the current caller may do with versions.
  /// </summary>
  public interface IVersionServerRightsService {
  }
}
