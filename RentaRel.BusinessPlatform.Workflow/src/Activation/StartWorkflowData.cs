using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RentaRel.BusinessPlatform.Workflow.Activation
{
  /// <summary>
  /// A request to start an instance of a definition version with input data.
  /// </summary>
  [DataContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
  public class StartWorkflowData
  {
    [DataMember]
    public Guid VersionId { get; set; }

    [DataMember]
    public Dictionary<string, object> Parameters { get; set; }

    /// <summary>
    /// Gets or sets whether the instance goes ahead of normal work.
    /// </summary>
    [DataMember]
    public bool HighPriority { get; set; }
  }
}
