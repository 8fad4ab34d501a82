namespace RentaRel.BusinessPlatform.Guts.Security.User {
  /// <summary>
  /// Gives access to the platform's users.
  /// </summary>
  public interface IUserManager {
    /// <summary>
    /// Gets the current user, or <see langword="null"/> when nobody is signed in.
    /// </summary>
    IUserInfo GetCurrentUserInfo();
  }
}
