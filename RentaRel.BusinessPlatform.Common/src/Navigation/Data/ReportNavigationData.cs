namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation to a report of the report server.
  /// </summary>
  [System.Serializable]
  public class ReportNavigationData : EventArgNavigation {
    /// <summary>
    /// Gets or sets the report's path on the report server.
    /// </summary>
    public string ReportPath { get; set; }
  }
}
