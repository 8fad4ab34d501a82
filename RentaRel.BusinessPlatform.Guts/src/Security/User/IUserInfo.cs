using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Guts.Security.User {
  /// <summary>
  /// What the platform knows of a signed-in user.
  /// </summary>
  public interface IUserInfo {
    /// <summary>
    /// Gets the user's id.
    /// </summary>
    object ID { get; }

    /// <summary>
    /// Gets the user's id as text (as the user is named to the services it runs, e.g. transformation packages).
    /// </summary>
    string PrimaryId { get; }

    /// <summary>
    /// Gets the user's log-in name.
    /// </summary>
    string Login { get; }

    /// <summary>
    /// Gets the names of the user's roles.
    /// </summary>
    IEnumerable<string> Roles { get; }
  }
}
