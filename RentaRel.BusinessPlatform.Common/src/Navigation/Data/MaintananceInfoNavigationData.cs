using System;

namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation to the page telling of maintenance.
  /// </summary>
  [Serializable]
  public class MaintananceInfoNavigationData : EventArgNavigation {
  }
}
