using System;

namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation to the page telling the user lacks a right.
  /// </summary>
  [Serializable]
  public class RightUnavailableNavigationData : EventArgNavigation {
  }
}
