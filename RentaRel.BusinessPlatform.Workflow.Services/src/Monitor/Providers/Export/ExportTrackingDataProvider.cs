/*
 * Exports the tracking history of a workflow instance as one TrackingDataItem that also carries
 * the current workflow status. It loads all event data records once into a lookup keyed by id,
 * then loads the events within the date range and pairs each one with a lazy accessor into that
 * lookup. Unlike the details and log exports, it emits an item even when no events are found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers.Export
{
    class ExportTrackingDataProvider : ExportDataProviderBase<TrackingDataItem>
    {
        public ExportTrackingDataProvider(Guid a_workflowInstanceId, DateTime? a_dateFrom, DateTime? a_dateTo)
            : base(a_workflowInstanceId, a_dateFrom, a_dateTo)
        {
        }

        protected override void CollectData()
        {
            TrackingDataItem item;
            using (SimpleDataContextManager.ContinueScoped())
            {
                var monitorService = ObjectBuilder.GetInstance<IWorkflowTrackingMonitorService>();
                // ToDictionary throws on a duplicate id, and the base turns that exception into
                // OnError.
                var eventsDataLookup = monitorService.GetEventsData(WorkflowInstanceId)
                    .ToDictionary(e => e.Id);

                var eventsDictionary = monitorService.GetEvents(WorkflowInstanceId, DateFrom, DateTo)
                    .ToDictionary(
                        e => e.Key, 
                        e => e.Value.Select(t => Tuple.Create(t, GetEventData(t, eventsDataLookup))).ToArray()
                    );

                item = new TrackingDataItem
                (
                    ObjectBuilder.GetInstance<IWorkflowProcessMonitorService>().GetWorkflowStatus(WorkflowInstanceId),
                    eventsDictionary
                );
            }

            OnNext(item);
        }

        private Lazy<ITrackingEventData> GetEventData(ITrackingEvent a_event, IDictionary<long, ITrackingEventData> a_eventsDataLookup)
        {
            return new Lazy<ITrackingEventData>(() =>
            {
                ITrackingEventData data = null;
                // The lookup is read only when Value is first used. Events without data, and
                // events whose id has no record in the lookup, yield null.
                if (a_event.HasData == true)
                {
                    a_eventsDataLookup.TryGetValue(a_event.Id, out data);
                }
                return data;
            });
        }
    }
}
