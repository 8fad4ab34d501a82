using System;

namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation to the error page.
  /// </summary>
  [Serializable]
  public class ErrorPageNavigationData : EventArgNavigation {
  }
}
