/*
 * Keeps an in-memory map of workflow timer deadlines and turns expired ones into TimerExpired task
 * messages sent on a ZeroMQ socket. Deadlines come from RegisterActivityTimeout and from database
 * polls that look ahead to a horizon about ten seconds past now. RetrieveExpiredWorkflows must be
 * called repeatedly: it polls once the horizon has passed, then dispatches every timeout before
 * the horizon, waiting for each moment. A sent entry stays in the map with a null value, which
 * blocks re-adding it until Remove or a five-minute eviction drops it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Runtime;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.Framework.Log;
using RentaRel.WorkflowStateMachine;


namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
	/// <summary>
	/// Klasa odpowiedzialna za retrieve workflows, których czas oczekiwania minął.
	/// </summary>
	internal sealed class TimerExpiredService : IDisposable
	{
		#region Fields

		/// <summary>
		/// Earliest pending deadline in m_timeouts, or DateTime.MaxValue when none; it only decides
		/// whether any timeout lies before the horizon.
		/// </summary>
		private DateTime m_expireTime;
		private readonly ConcurrentDictionary<WorkflowInstanceKey, WorkflowInstanceTimeout> m_timeouts
			= new ConcurrentDictionary<WorkflowInstanceKey, WorkflowInstanceTimeout>();
		/// <summary>
		/// Look-ahead horizon in whole UTC seconds: polls fetch timers earlier than it, and a new
		/// poll happens only after now passes it. It starts at construction time, so the first call
		/// polls at once.
		/// </summary>
		private DateTime m_databaseExpireTime;
		/// <summary>
		/// Horizon from the poll before last; null selects the unfiltered first query.
		/// </summary>
		private DateTime? m_prevDatabaseExpireTime;
		private readonly ManualResetEvent m_resetEvent;
		private bool m_disposed;

		private readonly ZeroMQ.ZmqSocket m_queue;
		private readonly WorkflowInstancesPersistedProvider m_instancesPersistedProvider;

		#endregion

		#region Constructors

		public TimerExpiredService(ZeroMQ.ZmqSocket a_queue, IWorkerConfiguration a_workerConfiguration)
		{
			m_expireTime = DateTime.MaxValue;
			m_databaseExpireTime = FloorToSeconds(DateTime.UtcNow);
			m_queue = a_queue;
			m_instancesPersistedProvider = new WorkflowInstancesPersistedProvider(a_workerConfiguration);
			m_resetEvent = new ManualResetEvent(false);
			m_disposed = false;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Update <see cref="m_expireTime"/> with the minimal value of timeouts.
		/// </summary>
		private void UpdateMinimalExpireTime()
		{
			if (m_timeouts.Count > 0)
				m_expireTime = m_timeouts.Values.Min(e => e?.Timeout ?? DateTime.MaxValue);
			else
			{
				m_expireTime = DateTime.MaxValue;
				// An empty map forgets the previous horizon, so the next poll runs the full query
				// instead of the incremental one.
				m_prevDatabaseExpireTime = null;
			}
		}

		private void RetrieveDatabaseExpiredWorkflows()
		{
			var utcNow = DateTime.UtcNow;

			if (utcNow > m_databaseExpireTime)
			{
				try
				{
					var prevDatabaseExpireTime = m_databaseExpireTime;
					// Example: now at 3.7 s past a minute gives a horizon at 13 s, so polls are
					// about ten seconds apart. The horizon advances even if the query below
					// throws.
					m_databaseExpireTime = FloorToSeconds(utcNow.AddSeconds(10));

					const int seconds = 5 * 60;
					var expiryDate = utcNow.AddSeconds(-seconds);
					// Evicts sent entries whose key was created more than five minutes ago; any
					// real removal clears the previous horizon, so the next query again scans
					// every timer before the horizon.
					foreach (var entry in m_timeouts.Where(e => e.Value == null && e.Key.Created < expiryDate).ToArray())
						if (m_timeouts.TryRemove(entry.Key, out _))
							m_prevDatabaseExpireTime = null;

					// TryAdd leaves an existing entry, sent null marker included, untouched, so a
					// known timer is not queued twice.
					foreach (var entry in m_instancesPersistedProvider.RetrieveExpiredWorkflows(m_databaseExpireTime, m_prevDatabaseExpireTime))
						m_timeouts.TryAdd(entry.Key, new WorkflowInstanceTimeout(entry.Value, TimeoutSource.Persisted));

					UpdateMinimalExpireTime();
					// Stored only on success. With horizons H0, H1 and H2 from successive polls,
					// the poll that sets H2 filters on timer or status change at or after H0, so
					// consecutive windows overlap.
					m_prevDatabaseExpireTime = prevDatabaseExpireTime;
				}
				catch (Exception ex)
				{
					Logger.LogError(
						WorkflowServices.WystapilBladPodczasWczytywaniaProcesowKtorymMinalCzasOczekiwania, ex);
				}
			}
		}

		public void RetrieveExpiredWorkflows()
		{
			RetrieveDatabaseExpiredWorkflows();

			// The horizon, not now, is the cut-off, so timeouts up to about ten seconds ahead are
			// picked and the send loop waits for each of them.
			if (m_databaseExpireTime > m_expireTime)
			{
				var workflowsToResume = m_timeouts
					.Where(
						e => e.Value != null
							&& m_databaseExpireTime > e.Value.Timeout)
					.ToArray();

				foreach (var entry in workflowsToResume)
					m_timeouts[entry.Key] = null;

				SendToPriorityQueue(workflowsToResume);
				UpdateMinimalExpireTime();
			}
		}

		/// <summary>
		/// Send workflows to priority messages queue.
		/// It's alway the first until we process all of them.
		/// </summary>
		private void SendToPriorityQueue(IEnumerable<KeyValuePair<WorkflowInstanceKey, WorkflowInstanceTimeout>> a_workflows)
		{
			// Deadlines are visited in ascending order, and every instance due at the same moment
			// is sent after one shared wait.
			var groupedWorkflows = a_workflows.GroupBy(w => w.Value.Timeout).OrderBy(w => w.Key);
			foreach (var entry in groupedWorkflows)
			{
				if (m_disposed)
					return;

				var remainTime = entry.Key - DateTime.UtcNow;
				// A deadline already past is sent at once; a true result from WaitOne means
				// Dispose signalled, and the remaining groups are not sent.
				if (remainTime.Ticks > 0 && m_resetEvent.WaitOne(remainTime))
					return;

				foreach (var item in entry)
				{
					// Carries the ticket, the deadline and whether it came from registration
					// (Created) or a database poll (Persisted).
					var e = new TimerExpiredMessage
					{
						Ticket = item.Key.Ticket,
						Source = item.Value.Source,
						Expired = item.Value.Timeout,
					};

					var envelope = new Envelope
					{
						Message = new TaskMessage
						{
							Object = e,
							WorkflowInstanceId = item.Key.WorkflowInstanceId,
							UserId = item.Key.UserId,
							TaskType = TaskType.TimerExpired,
							Priority = Workflow.Activation.Priority.Default
						}
					};

					m_queue.SendEnvelope(envelope);
				}
			}
		}

		/// <summary>
		/// Drops sub-second ticks: 12345678 ticks minus 2345678 gives 10000000, exactly one second.
		/// </summary>
		private DateTime FloorToSeconds(DateTime a_date) => a_date.AddTicks(-(a_date.Ticks % TimeSpan.TicksPerSecond));

		#endregion

		#region Timer Registration

		/// <summary>
		/// Remove the specified activity from expired workflows queue.
		/// </summary>
		public void Remove(Guid a_workflowInstanceId, Ticket a_ticket)
		{
			if (m_timeouts.TryRemove(new WorkflowInstanceKey(a_workflowInstanceId, a_ticket), out _))
				UpdateMinimalExpireTime();
		}

		/// <summary>
		/// Register the activity to be expired.
		/// </summary>
		public void RegisterActivityTimeout(Guid a_workflowInstanceId, Ticket a_ticket, DateTime a_timeout,
			string a_userId)
		{
			// Deadlines at or after the current horizon are not kept in memory; only a later
			// database poll can bring them in.
			if (a_timeout >= m_databaseExpireTime)
				return;

			var key = new WorkflowInstanceKey(a_workflowInstanceId, a_ticket) { UserId = a_userId };
			if (m_timeouts.TryAdd(key, new WorkflowInstanceTimeout(a_timeout, TimeoutSource.Created)))
				UpdateMinimalExpireTime();
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			m_disposed = true;
			m_resetEvent.Set();
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// Identity is the instance id plus the ticket only. UserId and Created are ignored by
		/// equality and hashing, and Created drives the five-minute eviction.
		/// </summary>
		class WorkflowInstanceKey : IEquatable<WorkflowInstanceKey>
		{
			public WorkflowInstanceKey(Guid a_instanceId, Ticket a_ticket)
			{
				WorkflowInstanceId = a_instanceId;
				Ticket = a_ticket;
				Created = DateTime.UtcNow;
			}

			public Guid WorkflowInstanceId { get; }
			public Ticket Ticket { get; }
			public string UserId { get; set; }
			public DateTime Created { get; }

			public override bool Equals(object obj) => Equals(obj as WorkflowInstanceKey);

			public override int GetHashCode() => unchecked((13 * 7) + WorkflowInstanceId.GetHashCode()) * 7 + Ticket.GetHashCode();

			public bool Equals(WorkflowInstanceKey other) => WorkflowInstanceId.Equals(other.WorkflowInstanceId) && Ticket.Equals(other.Ticket);
		}

		class WorkflowInstanceTimeout
		{
			public WorkflowInstanceTimeout(DateTime a_timeout, TimeoutSource a_source)
			{
				Timeout = a_timeout;
				Source = a_source;
			}

			public DateTime Timeout { get; }
			public TimeoutSource Source { get; }
		}

		/// <summary>
		/// Picks its queries once per worker. With a worker name, it also joins activation requests
		/// and accepts rows with no fixed worker or with this worker's name.
		/// </summary>
		class WorkflowInstancesPersistedProvider
		{
			#region Constructors

			public WorkflowInstancesPersistedProvider(IWorkerConfiguration a_workerConfiguration)
			{
				if (string.IsNullOrEmpty(a_workerConfiguration.WorkerName))
				{
					m_query = Sm_query;
					m_queryFirst = Sm_queryFirst;

					m_parameters = new ADOParameter[0];
				}
				else
				{
					m_query = Sm_queryFixedWorker;
					m_queryFirst = Sm_queryFixedWorkerFirst;

					m_parameters = new[]
					{
						new ADOParameter("@WAR_FIXED_WORKER", a_workerConfiguration.WorkerName, DbType.String)
					};
				}
			}

			#endregion

			#region Methods

			public IEnumerable<KeyValuePair<WorkflowInstanceKey, DateTime>> RetrieveExpiredWorkflows(DateTime a_utcNow, DateTime? a_prevQueryDate)
			{
				// Copied to a new list so the per-call timer parameters leave the shared
				// m_parameters untouched.
				var parameters = m_parameters.ToList();
				parameters.Add(new ADOParameter("@WI_NEXT_TIMER", a_utcNow, DbType.DateTime2));

				if (a_prevQueryDate.HasValue)
				{
					parameters.Add(new ADOParameter("@PREV_QUERY_TIMER", a_prevQueryDate.Value, DbType.DateTime2));

					return ExecuteQuery(m_query, parameters);
				}

				return ExecuteQuery(m_queryFirst, parameters);
			}

			/// <summary>
			/// An iterator: the scoped context and the query open only when the caller enumerates
			/// and close when enumeration ends. Column ordinals follow the order in Sm_select.
			/// </summary>
			IEnumerable<KeyValuePair<WorkflowInstanceKey, DateTime>> ExecuteQuery(string a_query, IEnumerable<ADOParameter> a_parameters)
			{
				using (SimpleDataContextManager.ContinueScoped())
				{
					using (var reader = InstancesDataContext.ExecuteReader(a_query, a_parameters))
					{
						while (reader.Read())
						{
							var instanceId = reader.GetGuid(0);
							var stateName = reader.GetString(1);
							var domain = reader.GetString(2);
							var timer = reader.GetDateTime(3);
							var userId = reader.IsDBNull(4) ? null : reader.GetString(4);

							yield return
								new KeyValuePair<WorkflowInstanceKey, DateTime>(
									new WorkflowInstanceKey(instanceId, new Ticket(stateName, domain)) { UserId = userId },
									timer);
						}
					}
				}
			}

			#endregion

			#region Properties

			IDataContext InstancesDataContext => DataContext.Current("WORKFLOW_TASKS");

			#endregion

			#region Fields

			private const string PREV_QUERY_TIMER = "PREV_QUERY_TIMER";
			private readonly string m_query;
			private readonly string m_queryFirst;
			private readonly ADOParameter[] m_parameters;

			private static readonly string Sm_select = @"SELECT WI_INSTANCE_ID,WI_CURRENT_STATE,WM_WORKER_STAMP,WI_NEXT_TIMER,WI_USER_ID
FROM WORKFLOW_INSTANCE
INNER JOIN WORKFLOW_MONITOR ON WI_INSTANCE_ID=WM_INSTANCE_ID";
			private static readonly string Sm_where = @" WHERE WM_WORKER_LOCKED IS NULL
 AND WM_STATUS=8
 AND WI_NEXT_TIMER<@WI_NEXT_TIMER";
			/// <summary>
			/// Incremental filter: keeps rows whose timer or status change is at or after the
			/// earlier horizon, and skips rows unchanged since then that were due before it.
			/// </summary>
			private static readonly string Sm_wherePrevQueryTimer = " AND (WI_NEXT_TIMER>=@PREV_QUERY_TIMER OR WM_STATUS_CHANGED>=@PREV_QUERY_TIMER)";
			private static readonly string Sm_queryFirst = Sm_select + Sm_where;
			private static readonly string Sm_query = Sm_queryFirst + Sm_wherePrevQueryTimer;

			private static readonly string Sm_selectFixedWorker = $"{Sm_select} INNER JOIN WORKFLOW_ACTIVATION_REQUEST ON WI_INSTANCE_ID=WAR_INSTANCE_ID";
			private static readonly string Sm_whereFixedWorker = " AND (WAR_FIXED_WORKER IS NULL OR WAR_FIXED_WORKER=@WAR_FIXED_WORKER)";
			private static readonly string Sm_queryFixedWorkerFirst = Sm_selectFixedWorker + Sm_where + Sm_whereFixedWorker;
			private static readonly string Sm_queryFixedWorker = Sm_queryFixedWorkerFirst + Sm_wherePrevQueryTimer;

			#endregion
		}

		#endregion
	}
}
