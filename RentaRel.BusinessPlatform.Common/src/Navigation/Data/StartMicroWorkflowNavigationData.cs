using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation that starts a micro workflow.
  /// </summary>
  [System.Serializable]
  public class StartMicroWorkflowNavigationData : EventArgNavigation {
    /// <summary>
    /// Gets or sets the micro workflow to start.
    /// </summary>
    public VersionId MicroWorkflowId { get; set; }
  }
}
