/*
 * WCF service contract for monitoring workflow instances and versions: it returns status, info,
 * definitions, snapshots, queue dates, paged data, related instances and state names, and gives a
 * yes or no answer for a batch of instance ids per action.
 */
using System;
using System.ServiceModel;

using RentaRel.WorkflowStateMachine;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor
{
  [ServiceContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
  public interface IWorkflowProcessMonitorService
  {
    [OperationContract]
    ExecutionStatus GetWorkflowStatus(Guid a_instanceId);

    [OperationContract]
    WorkflowInfo GetInfo(Guid a_instanceId);

    [OperationContract]
    string GetDefinition(Guid a_versionId);

    [OperationContract]
    string GetSnapshot(Guid a_id);

    [OperationContract]
    DateTime GetQueuedDate(Guid a_workflowInstaceId);

    /// <summary>
    /// The null date defaults are C# optional parameters, so they apply only to callers compiled
    /// against this interface.
    /// </summary>
    [OperationContract]
    DetailsDataItem GetDetails(Guid a_instanceId, DateTime? a_dateFrom = null, DateTime? a_dateTo = null);

    /// <summary>
    /// Paging uses a_page and a_count; sorting uses the a_orderBy string in the direction set by
    /// a_orderAscending.
    /// </summary>
    [OperationContract]
    WorkflowDataItem[] GetData(WorkflowQueryFilter a_filter, string a_orderBy, bool a_orderAscending, int a_page, int a_count);

    [OperationContract]
    bool AreAllInstancesRestartable(Guid[] a_instanceIds);

    [OperationContract]
    bool AreAllInstancesResumable(Guid[] a_instanceIds);

    [OperationContract]
    bool AreAllInstancesStoppable(Guid[] a_instanceIds);

    [OperationContract]
    bool AreAllInstancesAbortable(Guid[] a_instanceIds);

    [OperationContract]
    bool AreAllInstancesDestroyable(Guid[] a_instanceIds);

    [OperationContract]
    bool AreAllInstancesReactivatable(Guid[] a_instanceIds);

    /// <summary>
    /// Parent and child level limits are separate nullable ints, each defaulting to null.
    /// </summary>
    [OperationContract]
    Guid[] GetRelatedInstances(Guid a_instanceId, int? a_parentLevel = null, int? a_childLevel = null);

    [OperationContract]
    string[] GetVersionStates(Guid a_versionId);

    [OperationContract]
    string[] GetInstanceStates(Guid a_instanceId);

    [OperationContract]
    bool HasStates(Guid a_versionId, bool a_ignoreCheckPoints);
  }
}
