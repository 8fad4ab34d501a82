using System;
using System.Runtime.Serialization;

namespace RentaRel.BusinessPlatform.Workflow.Activation
{
  /// <summary>
  /// A request to apply an action to a waiting instance.
  /// </summary>
  [DataContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
  public class ContinueWorkflowData
  {
    [DataMember]
    public Guid InstanceId { get; set; }

    [DataMember]
    public string ActionCode { get; set; }
  }
}
