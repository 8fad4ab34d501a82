/*
 * Answers monitoring queries about a workflow instance's tracking events and event data. Every
 * method asks the services configuration for a tracking service bound to the given instance id,
 * queries it, and reshapes the results into arrays or a dictionary. A new tracking service is
 * requested on each call, so nothing is kept between queries.
 */
using System;
using System.Linq;

using RentaRel.Framework;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Impl.Tracking;
using RentaRel.Framework.Data.ServiceModel;

using RentaRel.BusinessPlatform.Workflow.Services.Configuration;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Impl
{
	[HasDataContext]
	internal class WorkflowTrackingMonitorService : TrackingService, IWorkflowTrackingMonitorService
	{
		readonly IWorkflowServicesConfiguration m_servicesConfiguration;

		/// <summary>
		/// The parameterless constructor resolves the serializer and the configuration through
		/// ObjectBuilder.
		/// </summary>
		public WorkflowTrackingMonitorService() :
			this(
				ObjectBuilder.GetInstance<ITrackingDataSerializer>(),
				ObjectBuilder.GetInstance<IWorkflowServicesConfiguration>())
		{
		}

		public WorkflowTrackingMonitorService(ITrackingDataSerializer a_dataSerializer, IWorkflowServicesConfiguration a_servicesConfiguration)
			: base(null, Guid.Empty, a_dataSerializer)
		{
			m_servicesConfiguration = a_servicesConfiguration;
		}

		/// <summary>
		/// Filters by execution index and starting tracking id with no date range, then drops the
		/// keys and keeps only the events.
		/// </summary>
		public ITrackingEvent[] GetExecutionEvents(Guid a_instanceId, int a_executionIndex, long? a_startingFromTrackingId)
		{
			var trackingService = m_servicesConfiguration.TrackingService(null, a_instanceId);

			return trackingService
				.GetExecutionEvents(a_executionIndex, a_startingFromTrackingId, null, null)
				.Select(e => e.Value)
				.ToArray();
		}

		public System.Collections.Generic.IDictionary<int, ITrackingEvent[]> GetEvents(Guid a_instanceId, DateTime? a_dateFrom, DateTime? a_dateTo)
		{
			var trackingService = m_servicesConfiguration.TrackingService(null, a_instanceId);

			// Passing null for the execution and the starting id leaves only the date range as a
			// filter; GroupBy then collects the events under each int key and keeps their returned
			// order within each group.
			var exevents = trackingService.GetExecutionEvents(null, null, a_dateFrom, a_dateTo);
			return exevents.GroupBy(e => e.Key).ToDictionary(e => e.Key, e => e.Select(t => t.Value).ToArray());
		}

		public ITrackingEventData GetEventData(Guid a_instanceId, long a_trackingId)
		{
			var trackingService = m_servicesConfiguration.TrackingService(null, a_instanceId);
			return trackingService.ReadEventData(a_trackingId);
		}

		public ITrackingEventData[] GetEventsData(Guid a_instanceId)
		{
			var trackingService = m_servicesConfiguration.TrackingService(null, a_instanceId);
			return trackingService.ReadEventsData().ToArray();
		}
	}
}
