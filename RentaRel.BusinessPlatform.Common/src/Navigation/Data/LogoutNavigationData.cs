using System;

namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation to the log-out page.
  /// </summary>
  [Serializable]
  public class LogoutNavigationData : EventArgNavigation {
    public LogoutMode Mode { get; set; }
  }
}
