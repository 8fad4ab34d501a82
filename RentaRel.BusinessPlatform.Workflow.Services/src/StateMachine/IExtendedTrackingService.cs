/*
 * Tracking service that also subscribes to events and returns execution events paired with an int,
 * given an optional index, tracking id and date range.
 */
using System;
using System.Collections.Generic;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services.StateMachine
{
  public interface IExtendedTrackingService : ITrackingService, IEventSubscriber
  {
    IEnumerable<KeyValuePair<int, ITrackingEvent>> GetExecutionEvents(int? a_executionIndex, long? a_startingFromTrackingId, DateTime? a_dateFrom, DateTime? a_dateTo);
  }
}
