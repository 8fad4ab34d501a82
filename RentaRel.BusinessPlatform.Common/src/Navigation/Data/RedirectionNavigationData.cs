using System;

namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation to a given address.
  /// </summary>
  [Serializable]
  public class RedirectionNavigationData : EventArgNavigation {
    public string Url { get; set; }
  }
}
