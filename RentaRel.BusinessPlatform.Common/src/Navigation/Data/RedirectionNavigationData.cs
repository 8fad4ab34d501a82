/*
 * Navigation data that names the address to go to, set through the constructor or the Url
 * property.
 */
using System;

namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation to a given address.
  /// </summary>
  [Serializable]
  public class RedirectionNavigationData : EventArgNavigation {
    /// <summary>
    /// Leaves Url null until it is set.
    /// </summary>
    public RedirectionNavigationData() { }

    public RedirectionNavigationData(string a_url) {
      Url = a_url;
    }

    public string Url { get; set; }
  }
}
