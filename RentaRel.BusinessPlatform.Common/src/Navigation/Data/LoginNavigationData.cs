using System;

namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation to the log-in page.
  /// </summary>
  [Serializable]
  public class LoginNavigationData : EventArgNavigation {
    /// <summary>
    /// The local address to go back to once logged in.
    /// </summary>
    public string RedirectTo { get; set; }

    /// <summary>
    /// The signature of the redirect address.
    /// </summary>
    public string Hmac { get; set; }

    public bool ChangePasswordNeeded { get; set; }
  }
}
