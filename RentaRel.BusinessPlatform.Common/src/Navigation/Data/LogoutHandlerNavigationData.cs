using System;

namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation to the log-out handler.
  /// </summary>
  [Serializable]
  public class LogoutHandlerNavigationData : EventArgNavigation {
    public LogoutMode Mode { get; set; }
  }
}
