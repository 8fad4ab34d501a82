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
  }
}
