/*
 * WCF contract returning tracking events for an instance, either one execution from an optional
 * tracking id or grouped by int key over optional dates.
 */
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Impl.Tracking;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ServiceModel;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.ServiceModel;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor
{
  [ServiceContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
  public interface IWorkflowTrackingMonitorService
  {
    /// <summary>
    /// ServiceKnownType registers the concrete TrackingEvent so the serializer can send it where
    /// the contract names only ITrackingEvent.
    /// </summary>
    [OperationContract]
    [ServiceKnownType(typeof(TrackingEvent))]
    ITrackingEvent[] GetExecutionEvents(Guid a_instanceId, int a_executionIndex, long? a_startingFromTrackingId);

    [OperationContract]
    [ServiceKnownType(typeof(TrackingEvent))]
    [ServiceKnownType(typeof(Dictionary<int, ITrackingEvent[]>))]
    IDictionary<int, ITrackingEvent[]> GetEvents(Guid a_instanceId, DateTime? a_dateFrom, DateTime? a_dateTo);

    /// <summary>
    /// Both event data operations share this format attribute, and their known types cover the
    /// concrete data class and read-only string-to-object dictionaries.
    /// </summary>
    [OperationContract]
    [TrackingEventDataContractFormat]
    [ServiceKnownType(typeof(TrackingEventData))]
    [ServiceKnownType(typeof(ReadOnlyDictionary<string, object>))]
    ITrackingEventData GetEventData(Guid a_instanceId, long a_trackingId);

    [OperationContract]
    [TrackingEventDataContractFormat]
    [ServiceKnownType(typeof(TrackingEventData))]
    [ServiceKnownType(typeof(ReadOnlyDictionary<string, object>))]
    ITrackingEventData[] GetEventsData(Guid a_instanceId);
  }
}
