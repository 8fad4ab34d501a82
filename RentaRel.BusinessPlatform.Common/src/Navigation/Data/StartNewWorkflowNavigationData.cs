using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation that starts a workflow.
  /// </summary>
  [System.Serializable]
  public class StartNewWorkflowNavigationData : EventArgNavigation {
    /// <summary>
    /// Gets or sets the workflow to start.
    /// </summary>
    public VersionId WorkflowId { get; set; }
  }
}
