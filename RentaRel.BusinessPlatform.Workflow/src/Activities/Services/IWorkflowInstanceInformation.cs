/*
 * Read-only queries over workflow instances, looked up by instance id or by a data element
 * (element id plus data-structure version), with overloads that also take a version id.
 */
using System;
using System.Collections.Generic;
using RentaRel.VersionServer;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Activities.Services
{
  /// <summary>
  /// Reads what is known of workflow instances: status, state, ticket, snapshot, parent.
  /// </summary>
  public interface IWorkflowInstanceInformation
  {
    ExecutionStatus GetWorkflowStatus(Guid a_instanceId);

    string GetWorkflowException(Guid a_instanceId);

    IDictionary<Guid, ExecutionStatus> GetWorkflowsStatus(params Guid[] a_instanceIds);

    IStateRepresentation GetWorkflowState(Guid a_instanceId);

    IStateRepresentation TryGetWorkflowState(Guid a_instanceId);

    /// <summary>
    /// One call gives the ticket together with the waiting user, the status and the next timer
    /// through out parameters; the timer is nullable.
    /// </summary>
    Ticket GetWorkflowTicket(Guid a_instanceId, out string a_userId, out ExecutionStatus a_workflowStatus, out DateTime? a_nextTimer);

    /// <summary>
    /// Gives at most one instance id for the element, while the GetWorkflowsStatus overloads taking
    /// the same keys return a map of instance ids to statuses.
    /// </summary>
    Guid? GetWorflowInstanceId(int a_elementId, VersionId a_dataStructureId);

    Guid? GetWorflowInstanceId(VersionId a_versionId, int a_elementId, VersionId a_dataStructureId);

    IDictionary<Guid, ExecutionStatus> GetWorkflowsStatus(int a_elementId, VersionId a_dataStructureId);

    IDictionary<Guid, ExecutionStatus> GetWorkflowsStatus(VersionId a_versionId, int a_elementId, VersionId a_dataStructureId);

    WorkflowSnapshot GetWorkflowSnapshot(Guid a_instanceId);

    Tuple<Guid?, string> GetParent(Guid a_instanceId);
  }
}
