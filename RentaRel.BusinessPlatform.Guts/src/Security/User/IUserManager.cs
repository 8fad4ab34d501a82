namespace RentaRel.BusinessPlatform.Guts.Security.User {
  /// <summary>
  /// Gives access to the platform's users.
  /// </summary>
  public interface IUserManager {
    /// <summary>
    /// Gets the current user, or <see langword="null"/> when nobody is signed in.
    /// </summary>
    IUserInfo GetCurrentUserInfo();

    /// <summary>
    /// Sets the user the current work runs as; <see langword="null"/> clears it.
    /// </summary>
    void EstablishUserInfo(IUserInfo a_userInfo);
  }
}
