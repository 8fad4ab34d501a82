/*
 * WCF service contract for debugging: one operation creates an instance from a definition version
 * for a user and returns its id, the other applies an action code to an instance.
 */
namespace RentaRel.BusinessPlatform.Workflow.Services.Debugger
{
  using System;
  using System.ServiceModel;

  [ServiceContract(
  Namespace = "http://vendor.example/vbp/workflowmodule")]
  public interface IWorkflowDebuggerService
  {
    [OperationContract]
    Guid CreateNewForDebugging(Guid a_workflowDefinitionVersion, string a_userId);

    [OperationContract]
    void PerformeUserAction(Guid a_workflowInstanceId, string a_actionCode, string a_userId);
  }
}
