using System;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation to the main page: the start page of a menu, or back where the user was going.
  /// </summary>
  [Serializable]
  public class MainPageNavigationData : EventArgNavigation {
    public VersionId MenuId { get; set; }

    public string RedirectTo { get; set; }
  }
}
