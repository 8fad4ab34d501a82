/*
 * Claims time-limited ownership of a WORKFLOW_WORKER_TASK row and reads its lock state back.
 * TryLock runs one batch that updates the owner and expiry only when allowed and then selects the
 * row, so the caller learns who holds it whether or not its own update applied. GetLock only
 * reads.
 */
using System;
using System.Data;
using RentaRel.BusinessPlatform.Core.Infrastructure.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.WorkflowStateMachine.Impl.Database;


namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks
{
	internal class TaskLockService : ITaskLockService
	{
		private readonly IComponentConfiguration m_componentConfiguration;

		private IDataContext LockDataContext => DataContext.Current("WORKFLOW_TASKS");

		/// <summary>
		/// Sm_lock appends this select, so it returns the row as it stands after the update
		/// attempt. The update applies only to status 0 rows that are unowned, already owned by the
		/// same caller, or lapsed. Expiry is TaskOwnershipTime seconds after the database UTC time,
		/// so a value of 30 gives now plus 30 s.
		/// </summary>
		static private readonly string Sm_getLock =
@"SELECT WWT_OWNER_ID,WWT_OWNED_UNTIL,WWT_STATUS
FROM WORKFLOW_WORKER_TASK WHERE WWT_ID=@WWT_ID";

		//WWT_OWNED_UNTIL - DATETIME2 - is mapped from Utc DateTime
		static private readonly string Sm_lock =
@"UPDATE WORKFLOW_WORKER_TASK
SET WWT_OWNER_ID=@WWT_OWNER_ID,WWT_OWNED_UNTIL=DATEADD(s,{0},SYSUTCDATETIME())
 WHERE WWT_ID=@WWT_ID AND WWT_STATUS=0 AND
 (WWT_OWNER_ID IS NULL OR WWT_OWNER_ID=@WWT_OWNER_ID OR WWT_OWNED_UNTIL<SYSUTCDATETIME());
"
+ Sm_getLock;

		public TaskLockService(IComponentConfiguration a_componentConfiguration)
		{
			if (a_componentConfiguration == null)
				throw new ArgumentNullException("a_componentConfiguration");

			m_componentConfiguration = a_componentConfiguration;
		}

		public bool TryLock(int a_id, string a_ownerId, out TaskLock a_taskLock)
		{
			var parameters = new[]
			{
				new ADOParameter("@WWT_ID", a_id, DbType.Int32),
				new ADOParameter("@WWT_OWNER_ID", a_ownerId, DbType.String)
			};

			using (var reader = LockDataContext.ExecuteReader(string.Format(Sm_lock, m_componentConfiguration.TaskOwnershipTime), parameters))
			{
				if (reader.Read())
				{
					a_taskLock = ReadTaskLock(a_id, reader);
					// When another owner holds an unexpired lock, the update matches nothing and a
					// different owner id comes back, so the result is false but the lock is still
					// returned.
					return a_taskLock.OwnerId == a_ownerId;
				}
			}

			// No row for the id gives false and a null lock.
			a_taskLock = null;
			return false;
		}

		public TaskLock GetLock(int a_id)
		{
			var parameters = new[]
			{
				new ADOParameter("@WWT_ID", a_id, DbType.Int32)
			};

			using (var reader = LockDataContext.ExecuteReader(Sm_getLock, parameters))
			{
				if (reader.Read())
					return ReadTaskLock(a_id, reader);
			}

			return null;
		}

		private TaskLock ReadTaskLock(int a_id, IDataRecord a_record)
		{
			return new TaskLock
			{
				TaskId = a_id,
				OwnerId = a_record.GetString("WWT_OWNER_ID"),
				OwnedUntil = a_record.GetDateTime("WWT_OWNED_UNTIL"),
				Status = (TaskStatus)a_record["WWT_STATUS"],
			};
		}
	}
}
