namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation to the welcome page.
  /// </summary>
  [System.Serializable]
  public class WelcomeNavigationData : EventArgNavigation {
  }
}
