/*
 * Polls the tracking service every half second for the events of one execution index of a workflow
 * instance. Each poll emits a TrackingDataItem holding the current workflow status and the events
 * newer than an id cursor. The cursor starts at 1 and moves past the last event returned. Event
 * data is fetched lazily, and only for events that have data. Polling stops once the status
 * reaches Finished or higher, or when cancellation is requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers.Online
{
    class TrackingMonitorDataProvider : OnlineDataProviderBase<TrackingDataItem>
    {
        private readonly IWorkflowTrackingMonitorService m_trackingMonitorService;
        private readonly IWorkflowProcessMonitorService m_processMonitorService;
        private readonly int m_executionIndex;

        public TrackingMonitorDataProvider(Guid a_workflowInstanceId, int a_executionIndex)
            : base(a_workflowInstanceId)
        {
            m_trackingMonitorService = ObjectBuilder.GetInstance<IWorkflowTrackingMonitorService>();
            m_processMonitorService = ObjectBuilder.GetInstance<IWorkflowProcessMonitorService>();
            m_executionIndex = a_executionIndex;
        }

        protected override void CollectData()
        {
            var idFrom = 1L;
            while (!CancellationRequested)
            {
                TrackingDataItem item = null;
                Tuple<ITrackingEvent, Lazy<ITrackingEventData>>[] events;
                try
                {
                    using (SimpleDataContextManager.ContinueScoped())
                    {
                        var workflowStatus = m_processMonitorService.GetWorkflowStatus(WorkflowInstanceId);
                        events = m_trackingMonitorService.GetExecutionEvents(WorkflowInstanceId, m_executionIndex, idFrom)
                            .Select(e => Tuple.Create(e, GetEventData(e))).ToArray();

                        item = new TrackingDataItem(workflowStatus, new Dictionary<int, Tuple<ITrackingEvent, Lazy<ITrackingEventData>>[]>
                        {
                            { m_executionIndex, events }
                        });
                    }
                }
                catch (Exception exception)
                {
                    // Any failure while reading the status or the events is wrapped with the
                    // instance id and a localized message. The base then catches it, signals
                    // OnError and stops polling.
                    throw new WorkflowTrackingRuntimeException(WorkflowInstanceId, WorkflowServices.WystapilProblemPodczasPobieraniaDanychTrackingu, exception);
                }

                OnNext(item);

                // The enum is compared numerically, so any status value at or above Finished ends
                // the loop, after this last item has been emitted.
                if (item.WorkflowStatus >= ExecutionStatus.Finished)
                {
                    break;
                }

                if (events.Length > 0)
                {
                    // The cursor takes the id of the last event in the returned order. For
                    // example, if that id is 42, the next poll asks from 43. An empty poll leaves
                    // the cursor unchanged.
                    idFrom = events.Last().Item1.Id + 1;
                }

                if (CancellationRequested)
                {
                    break;
                }

                Thread.Sleep(500);
            }
        }

        private Lazy<ITrackingEventData> GetEventData(ITrackingEvent a_event)
        {
            return new Lazy<ITrackingEventData>(() =>
            {
                if (a_event.HasData)
                {
                    // The lazy fetch opens its own continued scope because it runs whenever Value
                    // is first read, outside the poll's scope.
                    using (SimpleDataContextManager.ContinueScoped())
                    {
                        return m_trackingMonitorService.GetEventData(WorkflowInstanceId, a_event.Id);
                    }
                }
                return null;
            });
        }

        private bool HasWorkflowEnded(TrackingDataItem a_data)
        {
            return a_data.WorkflowStatus == ExecutionStatus.Finished || a_data.WorkflowStatus == (ExecutionStatus.Finished | ExecutionStatus.Error);
        }
    }
}
