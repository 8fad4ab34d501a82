namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation to the welcome page.
  /// </summary>
  public class WelcomeNavigationData {
  }
}
