// Stands in for RentaRel.VersionServer.Impl.Integration.VersionServerOwinUserRoleProvider, the roles of the
// OWIN-authenticated user; no member of it is called yet.
using RentaRel.VersionServer.Integration;

namespace RentaRel.VersionServer.Impl.Integration {
  /// <summary>
  /// Gives the version server the roles of the current OWIN user.
  /// </summary>
  public class VersionServerOwinUserRoleProvider : IVersionServerUserRoleProvider {
  }
}
