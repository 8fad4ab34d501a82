using System;
using System.Runtime.Serialization;

namespace RentaRel.BusinessPlatform.Workflow.Navigation
{
  /// <summary>
  /// Navigation to a workflow instance.
  /// </summary>
  [Serializable]
  [DataContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
  public class WorkflowNavigationData : RentaRel.BusinessPlatform.Common.Navigation.EventArgNavigation
  {
    [DataMember]
    public Guid InstanceId { get; set; }

    /// <summary>
    /// The instance's state as the viewer shows it.
    /// </summary>
    public SlimStateRepresentation WorkflowState { get; set; }

    /// <summary>
    /// The instance's state shown before the last refresh.
    /// </summary>
    public SlimStateRepresentation PreviousWorkflowState { get; set; }

    /// <summary>
    /// The form the viewer shows for the instance's current step.
    /// </summary>
    public RentaRel.BusinessPlatform.Common.Navigation.Data.FormNavigationData CurrentFormInformation { get; set; }

    /// <summary>
    /// Tells whether the instance was started without waiting for it (the shown form then refreshes itself).
    /// </summary>
    public bool AsynchronousInvoke { get; set; }
  }
}
