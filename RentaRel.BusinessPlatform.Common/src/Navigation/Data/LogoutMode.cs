namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Why the user is logged out.
  /// </summary>
  public enum LogoutMode {
    /// <summary>The user logs out.</summary>
    Normal
  }
}
