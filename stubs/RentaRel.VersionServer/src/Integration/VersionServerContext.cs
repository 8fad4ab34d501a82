// Stands in for the version server context (RentaRel.VersionServer.Integration): the user calls run for, and the
// context manager's and role provider's members that give it.
namespace RentaRel.VersionServer.Integration {
  /// <summary>
  /// The context of a caller of the version server.
  /// </summary>
  public class VersionServerContext {
    public VersionServerContext(string a_user) {
      User = a_user;
    }

    /// <summary>
    /// Gets the id of the user (in the stand-in, the user's name).
    /// </summary>
    public string User { get; }
  }

  public partial interface IVersionServerContextManager {
    /// <summary>
    /// Gets the context of the current caller.
    /// </summary>
    VersionServerContext GetCurrent();
  }

  public partial interface IVersionServerUserRoleProvider {
    /// <summary>
    /// Gets the name of the user with the id <paramref name="a_userId"/>.
    /// </summary>
    string GetUserName(string a_userId);
  }
}
