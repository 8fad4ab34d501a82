// Stands in for RentaRel.VersionServer.Impl.Integration.VersionServerOwinUserRoleProvider, the roles and names of
// the OWIN-authenticated users. The stand-in's contexts name users by their names, so an id is the user's name.
using RentaRel.VersionServer.Integration;

namespace RentaRel.VersionServer.Impl.Integration {
  /// <summary>
  /// Gives the version server the roles of the current OWIN user.
  /// </summary>
  public class VersionServerOwinUserRoleProvider : IVersionServerUserRoleProvider {
    /// <inheritdoc />
    public string GetUserName(string a_userId) {
      return a_userId;
    }
  }
}
