/*
 * A WCF contract of operator actions, each taking an array of instance ids so that a single call
 * acts on many instances.
 */
using System;
using System.ServiceModel;
using RentaRel.BusinessPlatform.Workflow.Activities.Models.Diagram.Time;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Workflow.Operations
{
  /// <summary>
  /// The operator's operations on instances: stop, abort, destroy, restart, resume, and their "update" forms.
  /// </summary>
  [ServiceContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
  public interface IWorkflowInstanceOperationsService
  {
    [OperationContract]
    void StopWorkflowInstances(Guid[] a_workflowInstanceIds);

    [OperationContract]
    void AbortWorkflowInstances(Guid[] a_workflowInstanceIds);

    [OperationContract]
    void DestroyWorkflowInstances(Guid[] a_workflowInstanceIds);

    [OperationContract]
    void RestartWorkflowInstances(Guid[] a_workflowInstanceIds);

    [OperationContract]
    void ResumeWorkflowInstances(Guid[] a_workflowInstanceIds);

    /// <summary>
    /// Resumes at a chosen state instead of where the instances stopped, naming the form to show
    /// there and the timer to set; ActivityTimeout holds only a duration, so its expiry is counted
    /// from whenever GetTimeoutDate is called.
    /// </summary>
    [OperationContract]
    void ResumeWorkflowInstancesAt(Guid[] a_workflowInstanceIds, string a_targetState, VersionId a_formId, ActivityTimeout a_activityTimeout);

    [OperationContract]
    void UpdateRestartWorkflowInstances(Guid[] a_workflowInstanceIds);

    [OperationContract]
    void UpdateResumeWorkflowInstances(Guid[] a_workflowInstanceIds);

    /// <summary>
    /// Takes the same arguments as ResumeWorkflowInstancesAt, in its Update form.
    /// </summary>
    [OperationContract]
    void UpdateResumeWorkflowInstancesAt(Guid[] a_workflowInstanceIds, string a_targetState, VersionId a_formId, ActivityTimeout a_activityTimeout);

    [OperationContract]
    void ReactivateWorkflowInstances(Guid[] a_workflowInstanceIds);
  }
}
