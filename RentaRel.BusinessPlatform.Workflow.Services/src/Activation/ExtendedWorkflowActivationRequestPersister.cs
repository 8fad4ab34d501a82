/*
 * Stores and reads workflow activation requests in the WORKFLOW_ACTIVATION_REQUEST table of the
 * WORKFLOW_TASKS data context, one row per workflow instance. Save inserts a row with status 0,
 * the serialized state data and, when this component is a worker, its owner id. UpdateOwner
 * reclaims a pending row and UpdateStatus records the outcome, and both act only while the status
 * is still 0. The single-column getters each run one query keyed by instance id. GetParameters and
 * GetExpired rebuild full WorkflowActivationParameters from rows, using the current user's id as
 * worker id and Normal priority. GetExpired selects pending rows whose owner has no component row
 * and that have no open worker task.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Configuration;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.Framework.Exceptions.Formatter;
using RentaRel.VersionServer;
using RentaRel.WorkflowStateMachine.Impl.Persistence;
using RentaRel.WorkflowStateMachine.Runtime.Variables;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activation
{
	internal sealed class ExtendedWorkflowActivationRequestPersister : IWorkflowActivationRequestPersister
	{
		private static readonly string Sm_getVersion = $"SELECT WAR_VERSION_ID,WAR_VERSION_NAME FROM WORKFLOW_ACTIVATION_REQUEST WHERE WAR_INSTANCE_ID=@WAR_INSTANCE_ID";
		private static readonly string Sm_getParent = $"SELECT WAR_PARENT_INSTANCE_ID,WAR_PARENT_OPERATION FROM WORKFLOW_ACTIVATION_REQUEST WHERE WAR_INSTANCE_ID=@WAR_INSTANCE_ID";
		private static readonly string Sm_getData = $"SELECT WAR_DATA FROM WORKFLOW_ACTIVATION_REQUEST WHERE WAR_INSTANCE_ID=@WAR_INSTANCE_ID";
		private static readonly string Sm_getStatus = $"SELECT WAR_ACTIVATION_STATUS FROM WORKFLOW_ACTIVATION_REQUEST WHERE WAR_INSTANCE_ID=@WAR_INSTANCE_ID";
		private static readonly string Sm_getException = $"SELECT WAR_EXCEPTION FROM WORKFLOW_ACTIVATION_REQUEST WHERE WAR_INSTANCE_ID=@WAR_INSTANCE_ID";
		private static readonly string Sm_getDateAdded = $"SELECT WAR_DATE_ADDED FROM WORKFLOW_ACTIVATION_REQUEST WHERE WAR_INSTANCE_ID=@WAR_INSTANCE_ID";
		/// <summary>
		/// The status-0 guard makes the outcome a one-time write: once the first call moves the row
		/// off 0, later calls match no row and change nothing. Clearing WAR_OWNER_ID releases the
		/// claim in the same statement as the status change.
		/// </summary>
		private static readonly string Sm_updateStatus = "UPDATE WORKFLOW_ACTIVATION_REQUEST WITH (ROWLOCK) SET WAR_ACTIVATION_STATUS=@WAR_ACTIVATION_STATUS,WAR_EXCEPTION=@WAR_EXCEPTION,WAR_OWNER_ID=NULL" +
																			" WHERE WAR_INSTANCE_ID=@WAR_INSTANCE_ID AND WAR_ACTIVATION_STATUS=0";

		/// <summary>
		/// Only pending rows (status 0) can be given a new owner; a finished or failed row keeps
		/// the null owner that UpdateStatus left.
		/// </summary>
		private static readonly string Sm_updateOwner = "UPDATE WORKFLOW_ACTIVATION_REQUEST WITH (ROWLOCK) SET WAR_OWNER_ID=@WAR_OWNER_ID" +
																			" WHERE WAR_INSTANCE_ID=@WAR_INSTANCE_ID AND WAR_ACTIVATION_STATUS=0";

		/// <summary>
		/// Every new row starts at status 0, the pending state that both UPDATE statements and the
		/// expired query test for.
		/// </summary>
		private static readonly string Sm_insert = "INSERT WORKFLOW_ACTIVATION_REQUEST (WAR_INSTANCE_ID,WAR_VERSION_ID,WAR_VERSION_NAME,WAR_FIXED_WORKER,WAR_OWNER_ID,WAR_DATA,WAR_ACTIVATION_STATUS,WAR_INVOKE_TYPE,WAR_PARENT_INSTANCE_ID,WAR_PARENT_OPERATION)" +
																			" VALUES (@WAR_INSTANCE_ID,@WAR_VERSION_ID,@WAR_VERSION_NAME,@WAR_FIXED_WORKER,@WAR_OWNER_ID,@WAR_DATA,0,@WAR_INVOKE_TYPE,@WAR_PARENT_INSTANCE_ID,@WAR_PARENT_OPERATION)";

		/// <summary>
		/// Inside the interpolated string, {{0}} becomes a literal {0}, the placeholder that
		/// GetParameters fills with string.Format; the quotes around it enclose the joined id list.
		/// </summary>
		private static readonly string Sm_getParameters = $"SELECT WAR_INSTANCE_ID,WAR_VERSION_ID,WAR_DATA,WAR_INVOKE_TYPE,WAR_PARENT_INSTANCE_ID,WAR_PARENT_OPERATION FROM WORKFLOW_ACTIVATION_REQUEST WHERE WAR_INSTANCE_ID IN ('{{0}}')";

		private static readonly string Sm_getExpired = "SELECT WAR_INSTANCE_ID,WAR_VERSION_ID,WAR_DATA,WAR_INVOKE_TYPE,WAR_PARENT_INSTANCE_ID,WAR_PARENT_OPERATION FROM WORKFLOW_ACTIVATION_REQUEST" +
																			" WHERE WAR_ACTIVATION_STATUS=0" +
																			" AND (WAR_FIXED_WORKER IS NULL OR WAR_FIXED_WORKER=@WAR_FIXED_WORKER) AND WAR_OWNER_ID IS NOT NULL AND (@WAR_OWNER_ID IS NULL OR WAR_OWNER_ID=@WAR_OWNER_ID) AND NOT EXISTS (SELECT WC_ID FROM WORKFLOW_COMPONENT WHERE WC_OWNER_ID=WAR_OWNER_ID)" +
																			" AND NOT EXISTS (SELECT WWT_ID FROM WORKFLOW_WORKER_TASK WHERE WWT_WORKFLOW_INSTANCE_ID=WAR_INSTANCE_ID AND WWT_STATUS<2)";

		private readonly IWorkerConfiguration m_workerConfiguration;
		private readonly IComponentInfoService m_componentInfoService;
		private readonly IVersionServerService m_versionServerService;
		private readonly IStateDataSerializer m_stateDataSerializer;
		private readonly IUserManager m_userManager;

		/// <summary>
		/// Resolved on each access rather than cached, so each call uses whatever context
		/// DataContext.Current returns at that moment.
		/// </summary>
		private IDataContext ActivationDataContext => DataContext.Current("WORKFLOW_TASKS");

		public ExtendedWorkflowActivationRequestPersister(IWorkerConfiguration a_workerConfiguration, IComponentInfoService a_componentInfoService, IVersionServerService a_versionServerService, IStateDataSerializer a_stateDataSerializer, IUserManager a_userManager)
		{
			m_workerConfiguration = a_workerConfiguration;
			m_componentInfoService = a_componentInfoService;
			m_versionServerService = a_versionServerService;
			m_stateDataSerializer = a_stateDataSerializer;
			m_userManager = a_userManager;
		}

		public void Save(WorkflowActivationParameters a_activationParameters)
		{
			// The full version name is looked up here and stored in the row, so GetVersion later
			// reads it from the table without calling the version server.
			var versionName = m_versionServerService.GetVersionFullName(a_activationParameters.VersionId);
			var data = m_stateDataSerializer.Serialize(a_activationParameters.GetData());

			// Null values are passed as DBNull.Value. WAR_OWNER_ID is filled only when this
			// component is a worker, and in that case its OwnerId must have a value.
			ADOParameter[] parameters =
			{
				new ADOParameter("@WAR_INSTANCE_ID", a_activationParameters.InstanceId, DbType.Guid),
				new ADOParameter("@WAR_VERSION_ID", a_activationParameters.VersionId, DbType.Guid),
				new ADOParameter("@WAR_VERSION_NAME", versionName, DbType.AnsiString),
				new ADOParameter("@WAR_FIXED_WORKER", m_workerConfiguration.WorkerName ?? (object)DBNull.Value, DbType.String),
				new ADOParameter("@WAR_OWNER_ID", m_componentInfoService.ComponentInfo.IsWorker ? m_componentInfoService.ComponentInfo.OwnerId.Value : (object)DBNull.Value, DbType.Guid),
				new ADOParameter("@WAR_DATA", data ?? (object)DBNull.Value, DbType.String),
				new ADOParameter("@WAR_INVOKE_TYPE", a_activationParameters.InvokeType, DbType.Byte),
				new ADOParameter("@WAR_PARENT_INSTANCE_ID", a_activationParameters.ParentInstanceId.HasValue ? a_activationParameters.ParentInstanceId : (object)DBNull.Value, DbType.Guid),
				new ADOParameter("@WAR_PARENT_OPERATION", a_activationParameters.ParentOperation ?? (object)DBNull.Value, DbType.AnsiString),
			};

			ActivationDataContext.ExecuteNonQuery(Sm_insert, parameters);
		}

		public void UpdateStatus(Guid a_instanceId, Exception a_exception = null)
		{
			// A null exception records Started; any exception records Error and stores its
			// formatted text in WAR_EXCEPTION.
			ADOParameter[] parameters =
			{
				new ADOParameter("@WAR_INSTANCE_ID", a_instanceId, DbType.Guid),
				new ADOParameter("@WAR_ACTIVATION_STATUS", a_exception == null ? WorkflowActivationStatus.Started : WorkflowActivationStatus.Error, DbType.Byte),
				new ADOParameter("@WAR_EXCEPTION", a_exception?.Format() ?? (object)DBNull.Value, DbType.String),
			};

			ActivationDataContext.ExecuteNonQuery(Sm_updateStatus, parameters);
		}

		public void UpdateOwner(Guid a_instanceId)
		{
			ADOParameter[] parameters =
			{
				new ADOParameter("@WAR_INSTANCE_ID", a_instanceId, DbType.Guid),
				new ADOParameter("@WAR_OWNER_ID", m_componentInfoService.ComponentInfo.IsWorker ? m_componentInfoService.ComponentInfo.OwnerId.Value : (object)DBNull.Value, DbType.Guid),
			};

			ActivationDataContext.ExecuteNonQuery(Sm_updateOwner, parameters);
		}

		public WorkflowActivationStatus? GetStatus(Guid a_instanceId)
		{
			ADOParameter[] parameters =
			{
				new ADOParameter("@WAR_INSTANCE_ID", a_instanceId, DbType.Guid)
			};

			// The scalar is unboxed to byte? and then cast to the enum, so a null result gives a
			// null status.
			var status = (byte?)ActivationDataContext.ExecuteScalar(Sm_getStatus, parameters);

			return (WorkflowActivationStatus?)status;
		}

		public IDictionary<string, object> GetData(Guid a_instanceId)
		{
			ADOParameter[] parameters =
			{
				new ADOParameter("@WAR_INSTANCE_ID", a_instanceId, DbType.Guid)
			};

			var data = ActivationDataContext.ExecuteScalar(Sm_getData, parameters);

			// The as string cast turns any non-string scalar into null before deserialization.
			return m_stateDataSerializer.Deserialize(data as string);
		}

		public Tuple<Guid, string> GetVersion(Guid a_instanceId)
		{
			ADOParameter[] parameters =
			{
				new ADOParameter("@WAR_INSTANCE_ID", a_instanceId, DbType.Guid),
			};

			using (var reader = ActivationDataContext.ExecuteReader(Sm_getVersion, parameters))
			{
				// When no row exists for the instance, the method returns null rather than a
				// tuple.
				if (!reader.Read())
					return null;

				var versionId = reader.GetGuid(0);
				var versionName = reader.GetString(1);

				return Tuple.Create(versionId, versionName);
			}
		}

		public Tuple<Guid?, string> GetParent(Guid a_instanceId)
		{
			ADOParameter[] parameters =
			{
				new ADOParameter("@WAR_INSTANCE_ID", a_instanceId, DbType.Guid),
			};

			using (var reader = ActivationDataContext.ExecuteReader(Sm_getParent, parameters))
			{
				if (!reader.Read())
					return null;

				// Both parent columns are nullable, so an instance without a parent yields a tuple
				// of two nulls, which differs from the plain null returned when the row is
				// missing.
				var parentInstanceId = reader.IsDBNull(0) ? null : (Guid?)reader.GetGuid(0);
				var parentOperation = reader.IsDBNull(1) ? null : reader.GetString(1);

				return Tuple.Create(parentInstanceId, parentOperation);
			}
		}

		public string GetException(Guid a_instanceId)
		{
			ADOParameter[] parameters =
			{
				new ADOParameter("@WAR_INSTANCE_ID", a_instanceId, DbType.Guid)
			};

			return ActivationDataContext.ExecuteScalar(Sm_getException, parameters) as string;
		}

		public DateTime GetDateAdded(Guid a_instanceId)
		{
			ADOParameter[] parameters =
			{
				new ADOParameter("@WAR_INSTANCE_ID", a_instanceId, DbType.Guid)
			};

			return (DateTime)ActivationDataContext.ExecuteScalar(Sm_getDateAdded, parameters);
		}

		public IEnumerable<WorkflowActivationParameters> GetParameters(IEnumerable<Guid> a_instanceIds)
		{
			// Every rebuilt request gets the current user's id as its worker id, whichever
			// component created the row.
			var workerId = m_userManager.GetCurrentUserInfo().ID.ToString();
			var list = new List<WorkflowActivationParameters>();

			// The ids are joined with ',' between them, so ids a and b give IN ('a','b') once the
			// template's outer quotes are added. The list is filled completely inside the using
			// block, so the reader is closed before the caller sees any item.
			using (var reader = ActivationDataContext.ExecuteReader(string.Format(Sm_getParameters, string.Join("','", a_instanceIds))))
			{
				while (reader.Read())
				{
					var instanceId = reader.GetGuid(0);
					var versionId = reader.GetGuid(1);
					var data = reader.IsDBNull(2) ? null : reader.GetString(2);
					var invokeType = (WorkflowInvokeType)reader.GetByte(3);
					var parentInstanceId = reader.IsDBNull(4) ? null : (Guid?)reader.GetGuid(4);
					var parentOperation = reader.IsDBNull(5) ? null : reader.GetString(5);

					// Stored keys are mapped through DataKey.GetName before the parameters are
					// rebuilt. Priority is not stored, so each request comes back as Normal.
					var dictionary = m_stateDataSerializer.Deserialize(data).ToDictionary(e => DataKey.GetName(e.Key), e => e.Value);

					var parameters = new WorkflowActivationParameters(instanceId, versionId, workerId, invokeType, Priority.Normal, dictionary, parentInstanceId, parentOperation);

					list.Add(parameters);
				}
			}

			return list;
		}

		public IEnumerable<WorkflowActivationParameters> GetExpired(Guid? a_ownerId = null)
		{
			// A null a_ownerId leaves @WAR_OWNER_ID NULL, which the query's OR clause treats as no
			// owner filter.
			ADOParameter[] parameters =
			{
				new ADOParameter("@WAR_FIXED_WORKER", m_workerConfiguration.WorkerName ?? (object)DBNull.Value, DbType.String),
				new ADOParameter("@WAR_OWNER_ID", a_ownerId.HasValue ? a_ownerId.Value : (object)DBNull.Value, DbType.Guid),
			};

			var workerId = m_userManager.GetCurrentUserInfo().ID.ToString();
			var list = new List<WorkflowActivationParameters>();

			using (var reader = ActivationDataContext.ExecuteReader(Sm_getExpired, parameters))
			{
				while (reader.Read())
				{
					// Column order matches GetParameters, so both loops read a row the same way.
					var instanceId = reader.GetGuid(0);
					var versionId = reader.GetGuid(1);
					var data = reader.IsDBNull(2) ? null : reader.GetString(2);
					var invokeType = (WorkflowInvokeType)reader.GetByte(3);
					var parentInstanceId = reader.IsDBNull(4) ? null : (Guid?)reader.GetGuid(4);
					var parentOperation = reader.IsDBNull(5) ? null : reader.GetString(5);

					var dictionary = m_stateDataSerializer.Deserialize(data).ToDictionary(e => DataKey.GetName(e.Key), e => e.Value);

					var activationParameters = new WorkflowActivationParameters(instanceId, versionId, workerId, invokeType, Priority.Normal, dictionary, parentInstanceId, parentOperation);

					list.Add(activationParameters);
				}
			}

			return list;
		}
	}
}
