using System;
using System.ServiceModel;

namespace RentaRel.BusinessPlatform.Workflow
{
  /// <summary>
  /// Describes the parameters of a workflow definition version.
  /// </summary>
  [ServiceContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
  public interface IWorkflowDefinitionInfoService
  {
    [OperationContract]
    WorkflowDefinitionInfo GetInfo(Guid a_versionId);
  }
}
