/*
 * A WCF contract through which other systems start instances and continue them, singly or in
 * batches, with every call carrying the acting user's id.
 */
using System;
using System.ServiceModel;
using RentaRel.BusinessPlatform.Workflow.Activation;

namespace RentaRel.BusinessPlatform.Workflow.Activities.Services
{
  /// <summary>
  /// Starts and continues instances for other systems.
  /// </summary>
  [ServiceContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
  public interface IWorkflowRuntimeCommunicationService
  {
    [OperationContract]
    Guid StartWorkflow(StartWorkflowData a_data, string a_userId);

    /// <summary>
    /// The batch start returns the new instances' ids together, as one array.
    /// </summary>
    [OperationContract]
    Guid[] StartWorkflowsAsync(StartWorkflowData[] a_data, string a_userId);

    [OperationContract]
    void ContinueWorkflow(ContinueWorkflowData a_data, string a_userId);

    [OperationContract]
    void ContinueWorkflowsAsync(ContinueWorkflowData[] a_data, string a_userId);
  }
}
