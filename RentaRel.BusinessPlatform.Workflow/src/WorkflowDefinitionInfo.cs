/*
 * Carries a definition version's input and output parameter lists over WCF as arrays.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace RentaRel.BusinessPlatform.Workflow
{
  /// <summary>
  /// The input and output parameters of a workflow definition version.
  /// </summary>
  [DataContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
  public class WorkflowDefinitionInfo
  {
    public WorkflowDefinitionInfo(IEnumerable<WorkflowParameterInfo> a_inputParameters, IEnumerable<WorkflowParameterInfo> a_outputParameters)
    {
      // ToArray enumerates each sequence once, here, into a new array, so later changes to the
      // source sequences do not show; a null argument throws ArgumentNullException.
      InputParameters = a_inputParameters.ToArray();
      OutputParameters = a_outputParameters.ToArray();
    }

    [DataMember]
    public WorkflowParameterInfo[] InputParameters { get; set; }

    [DataMember]
    public WorkflowParameterInfo[] OutputParameters { get; set; }
  }
}
