// Stands in for RentaRel.VersionServer.Integration.IVersionServerUserRoleProvider, the roles the rights are checked against.
namespace RentaRel.VersionServer.Integration {
  /// <summary>
  /// Gives the roles of the current user.
  /// </summary>
  public partial interface IVersionServerUserRoleProvider {
  }
}
