// Stands in for RentaRel.VersionServer.Integration.IVersionServerContextManager, the version server context
// (user, workspace) calls run in.
namespace RentaRel.VersionServer.Integration {
  /// <summary>
  /// Gives the version server context of the current caller.
  /// </summary>
  public partial interface IVersionServerContextManager {
  }
}
