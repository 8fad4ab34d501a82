using System;
using System.Runtime.Serialization;

namespace RentaRel.BusinessPlatform.Workflow.Navigation
{
  /// <summary>
  /// Navigation to a workflow instance.
  /// </summary>
  [Serializable]
  [DataContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
  public class WorkflowNavigationData
  {
    [DataMember]
    public Guid InstanceId { get; set; }
  }
}
