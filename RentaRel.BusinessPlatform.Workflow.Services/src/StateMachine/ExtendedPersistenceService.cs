/*
 * Stores four workflow values in their own WORKFLOW_INSTANCE columns and keeps them out of the
 * serialized state: the primary data element, the assigned user, the preview form and the next
 * timer. SaveData turns these in-memory values into ADO parameters and maps missing or
 * out-of-range values to DBNull. LoadData turns the read columns back into keyed values and skips
 * nulls, so those keys stay absent. UpdateUser and ClearUser pass a Ticket's worker stamp and
 * operation to stored procedures. GetTicket reads that same pair along with the user, status and
 * next timer, so a ticket from GetTicket supplies what the procedures expect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.Workflow.Variables;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.VersionServer;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Impl.Database;
using RentaRel.WorkflowStateMachine.Impl.Persistence;
using RentaRel.WorkflowStateMachine.Runtime.Variables.Keys;

namespace RentaRel.BusinessPlatform.Workflow.Services.StateMachine
{
    /// <summary>
    /// Extends the state machine persistence implementation to support extended data serialization.
    /// </summary>
    internal class ExtendedPersistenceService : PersistenceService, IExtendedPersistenceService
    {
        #region Constants and Fields

        /// <summary>
        /// Stored procedure names, run by UpdateUser and ClearUser with
        /// CommandType.StoredProcedure.
        /// </summary>
        private const string UpdateWorkflowUser = "UpdateWorkflowUser";
        private const string ClearWorkflowUser = "ClearWorkflowUser";

        private static readonly string Sm_getTicketCommand = "SELECT WM_WORKER_STAMP,WI_CURRENT_STATE,WM_STATUS,WI_USER_ID,WI_NEXT_TIMER "
                                                             + "FROM WORKFLOW_INSTANCE INNER JOIN WORKFLOW_MONITOR"
                                                             + " ON WI_INSTANCE_ID=WM_INSTANCE_ID WHERE WI_INSTANCE_ID=@WI_INSTANCE_ID";

        #endregion

        public ExtendedPersistenceService(
            IWorkflow a_workflow,
            Guid a_instanceId,
            IStateDataSerializer a_dataSerializer)
            : base(a_workflow, a_instanceId, a_dataSerializer)
        {
        }

        /// <summary>
        /// The keys of data which should be not serialized in persistence database.
        /// </summary>
        protected override IEnumerable<FullKey> NotSerializedData
        {
            // The four keys here are the same ones SaveData writes and LoadData reads back as
            // separate columns.
            get
            {
                yield return WorkflowAccessExtensions.Keys.PrimaryDataElement;
                yield return WorkflowAccessExtensions.Keys.UserId;
                yield return WorkflowAccessExtensions.Keys.CurrentPreviewForm;
                yield return WorkflowAccessExtensions.Keys.NextTimer;
            }
        }

        /// <summary>
        /// The additional columns for which please add to SaveData method target Dictionary for adding corresponding db fields. 
        /// </summary>
        protected override IEnumerable<string> AdditionalColumns
        {
            // Names of the columns that SaveData supplies as parameters.
            get
            {
                yield return "WI_PRIMARY_DATA_ELEMENT_ID";
                yield return "WI_PRIMARY_DATA_ELEMENT_VERSION_ID";
                yield return "WI_USER_ID";
                yield return "WI_FORM_ID";
                yield return "WI_NEXT_TIMER";
            }
        }

        /// <summary>
        /// Additional parameters for saving data into database.
        /// </summary>
        /// <returns>Enumerable list of parameter values.</returns>
        protected override IEnumerable<ADOPersistenceParameter> SaveData(IReadOnlyDictionary<FullKey, object> a_data)
        {
            // Because this is an iterator, this commit runs only when the parameters are first
            // enumerated, before any is yielded. If any value in the data is a DataElementInfo,
            // pending changes in the current DataContext are submitted first.
            if (a_data.Values.OfType<DataElementInfo>().Any())
            {
                DataContext.Current().SubmitChanges();
            }

            // A missing key and a value of another type both give null through the as cast.
            DataElementInfo dataElement = a_data.TryGetValue(WorkflowAccessExtensions.Keys.PrimaryDataElement, out object value)
                                              ? value as DataElementInfo
                                              : null;

            // The null-conditional comparison is false for a null element, so a null element and a
            // non-positive id both take the blank branch. For example, an element with Id 0 stores
            // DBNull in all three primary data columns.
            if (dataElement?.Id > 0)
            {
                // insert parameters for primary data value
                yield return new ADOPersistenceParameter("WI_PRIMARY_DATA_ELEMENT_TABLE",
                                                         DataContext.Current()
                                                                    .GetTableName(dataElement.VersionId),
                                                         DbType.AnsiString);
                yield return new ADOPersistenceParameter("WI_PRIMARY_DATA_ELEMENT_ID",
                                                         dataElement.Id,
                                                         DbType.Int32);
                yield return new ADOPersistenceParameter("WI_PRIMARY_DATA_ELEMENT_VERSION_ID",
                                                         dataElement.VersionId,
                                                         DbType.Guid);
            }
            else
            {
                // insert blank parameters for primary data value
                yield return new ADOPersistenceParameter("WI_PRIMARY_DATA_ELEMENT_TABLE",
                                                         DBNull.Value,
                                                         DbType.AnsiString);
                yield return new ADOPersistenceParameter("WI_PRIMARY_DATA_ELEMENT_ID", 
                                                         DBNull.Value, 
                                                         DbType.Int32);
                yield return new ADOPersistenceParameter("WI_PRIMARY_DATA_ELEMENT_VERSION_ID", 
                                                         DBNull.Value, 
                                                         DbType.Guid);
            }

            // A missing key gives null and therefore DBNull. Convert.ToString turns a present null
            // value into an empty string, which is stored as it is, and turns any other value into
            // its string form.
            var id = a_data.TryGetValue(WorkflowAccessExtensions.Keys.UserId, out object userId) ? Convert.ToString(userId) : null;
            yield return new ADOPersistenceParameter("WI_USER_ID",
                                                     id ?? (object)DBNull.Value,
                                                     DbType.AnsiString);

            // The direct cast throws if the stored value is not a VersionId. A missing key or a
            // null value gives DBNull for WI_FORM_ID.
            VersionId wrapper = a_data.TryGetValue(WorkflowAccessExtensions.Keys.CurrentPreviewForm, out object elementId)
                                    ? (VersionId)elementId
                                    : null;
            yield return new ADOPersistenceParameter("WI_FORM_ID", wrapper != null ? wrapper.Id : (object)DBNull.Value, DbType.Guid);

            // A missing timer defaults to SqlDateTime.MaxValue. The strict bounds check on the
            // next line turns that default, and any value at or beyond either SQL datetime limit,
            // into DBNull, so only times strictly inside the range are stored.
            var time = a_data.TryGetValue(WorkflowAccessExtensions.Keys.NextTimer, out object timer) ? (DateTime)timer : System.Data.SqlTypes.SqlDateTime.MaxValue.Value;
            yield return new ADOPersistenceParameter("WI_NEXT_TIMER", 
                                                     time > System.Data.SqlTypes.SqlDateTime.MinValue.Value && time < System.Data.SqlTypes.SqlDateTime.MaxValue.Value ? (object)time : DBNull.Value, 
                                                     DbType.DateTime2);
        }

        /// <summary>
        /// Extracts data form persistence database reader.
        /// </summary>
        /// <param name="a_data">Data reader for select from persistence database.</param>
        /// <returns>Key-Value pair with data</returns>
        protected override IEnumerable<KeyValuePair<string, object>> LoadData(IDictionary<string, object> a_data)
        {
            // A null row yields no values, which leaves every extra key absent.
            if (a_data == null)
            {
                yield break;
            }

            var version = a_data["WI_PRIMARY_DATA_ELEMENT_VERSION_ID"];
            var id = a_data["WI_PRIMARY_DATA_ELEMENT_ID"];

            // The element is restored only when both columns are non-null. The table name that
            // SaveData writes is not read back. The direct casts require an int id and a Guid
            // version.
            if (version != null && id != null)
            {
                // select primary data element
                var value = new DataElementInfo((int)id, (Guid)version);
                yield return new KeyValuePair<string, object>(WorkflowAccessExtensions.Keys.PrimaryDataElement.ToString(), value);
            }

            // Keys are emitted as strings through the key's ToString(); a null column omits the
            // key entirely.
            var userId = a_data["WI_USER_ID"];
            if (userId != null)
            {
                yield return new KeyValuePair<string, object>(WorkflowAccessExtensions.Keys.UserId.ToString(), userId);
            }

            var preview = a_data["WI_FORM_ID"];
            if (preview != null)
            {
                // The Guid is rewrapped in VersionId, the type SaveData casts this value to.
                yield return new KeyValuePair<string, object>(WorkflowAccessExtensions.Keys.CurrentPreviewForm.ToString(), new VersionId((Guid)preview));
            }

            // A null column leaves NextTimer absent. SaveData then defaults it to
            // SqlDateTime.MaxValue and writes DBNull again, so an unset timer round-trips as
            // unset.
            var nextTimer = a_data["WI_NEXT_TIMER"];
            if (nextTimer != null)
            {
                yield return new KeyValuePair<string, object>(WorkflowAccessExtensions.Keys.NextTimer.ToString(), nextTimer ?? DateTime.MaxValue);
            }
        }

        /// <summary>
        /// Updates the current activated user of the given workflow into persistence database.
        /// </summary>
        /// <param name="a_ticket">A <see cref="T:RentaRel.WorkflowStateMachine.Ticket" /> for locking the workflow instance.</param>
        /// <param name="a_decisionMakerId">The username which issued the choice of a decision.</param>
        /// <param name="a_userId">The username of the decision maker.</param>
        /// <param name="a_reassign">Indicates if the actual user is reassigned into a pool.</param>
        /// <returns><c>True</c> if update of the user succeeded, otherwise <c>False</c>.</returns>
        public bool UpdateUser(Ticket a_ticket, string a_decisionMakerId, string a_userId, bool? a_reassign)
        {
            // The command gets its text and type here, and the parameters are passed separately to
            // ExecuteScalar below.
            IDbCommand command = PersistenceDataContext.GetCommand();

            command.CommandText = UpdateWorkflowUser;
            command.CommandType = CommandType.StoredProcedure;

            // The ticket's WorkerStamp and Operation are sent as WorkerStamp and CurrentState, the
            // same pair GetTicket reads from WM_WORKER_STAMP and WI_CURRENT_STATE. A null
            // a_reassign is sent as DBNull.
            ADOPersistenceParameter[] commandParameters =
            {
                new ADOPersistenceParameter("WorkflowInstanceId", InstanceId, DbType.Guid),
                new ADOPersistenceParameter("WorkerStamp", a_ticket.WorkerStamp, DbType.String),
                new ADOPersistenceParameter("CurrentState", a_ticket.Operation, DbType.AnsiString),
                new ADOPersistenceParameter("DecisionMakerId", a_decisionMakerId, DbType.AnsiString),
                new ADOPersistenceParameter("UserId", a_userId, DbType.AnsiString),
                new ADOPersistenceParameter("Reassign", (object) a_reassign ?? DBNull.Value, DbType.Boolean)
            };

            // Success means the procedure's scalar result, as a string, equals a_userId. A null
            // result gives null, so it counts as success only when a_userId is also null. For
            // example, a result of "u1" returns true when a_userId is "u1" and false when it is
            // "u2".
            return a_userId == PersistenceDataContext.ExecuteScalar(command, commandParameters)?.ToString();
        }

        /// <summary>
        /// Resets the actual user of the given workflow in the persistence database.
        /// </summary>
        /// <param name="a_ticket">A <see cref="T:RentaRel.WorkflowStateMachine.Ticket" /> for locking the workflow instance.</param>
        /// <param name="a_decisionMakerId">The username which issued the choice of a decision.</param>
        /// <returns><c>True</c> if no user was assigned other the the decision maker and the reset succeeded, otherwise <c>False</c>.</returns>
        public bool ClearUser(Ticket a_ticket, string a_decisionMakerId)
        {
            IDbCommand command = PersistenceDataContext.GetCommand();

            command.CommandText = ClearWorkflowUser;
            command.CommandType = CommandType.StoredProcedure;

            ADOPersistenceParameter[] commandParameters =
            {
                new ADOPersistenceParameter("WorkflowInstanceId", InstanceId, DbType.Guid),
                new ADOPersistenceParameter("WorkerStamp", a_ticket.WorkerStamp, DbType.String),
                new ADOPersistenceParameter("CurrentState", a_ticket.Operation, DbType.AnsiString),
                new ADOPersistenceParameter("DecisionMakerId", a_decisionMakerId, DbType.AnsiString)
            };

            // Any non-empty scalar result counts as success, and a null or empty result returns
            // false. Unlike in UpdateUser, the result is not compared to a user id.
            return !string.IsNullOrEmpty(PersistenceDataContext.ExecuteScalar(command, commandParameters)?.ToString());
        }

        /// <summary>
        /// Gets a candidate ticket.
        /// </summary>
        /// <param name="a_userId">Receives the actual user.</param>
        /// <param name="a_status">Receives the <see cref="T:RentaRel.WorkflowStateMachine.ExecutionStatus" />.</param>
        /// <returns>A <see cref="T:RentaRel.WorkflowStateMachine.Ticket" />.</returns>
        public Ticket GetTicket(out string a_userId, out ExecutionStatus a_status, out DateTime? a_nextTimer)
        {
            // Binds this service's InstanceId to the @WI_INSTANCE_ID placeholder in
            // Sm_getTicketCommand.
            ADOParameter[] commandParameters = { new ADOParameter("@WI_INSTANCE_ID", InstanceId, DbType.Guid) };

            using (IDataReader reader = PersistenceDataContext.ExecuteReader(Sm_getTicketCommand, commandParameters))
            {
                // Only the first row is read. The ticket is built from the current state and
                // worker stamp, the pair that UpdateUser and ClearUser send back.
                if (reader.Read())
                {
                    var currentStateWO = reader.GetString("WI_CURRENT_STATE");
                    var workerStamp = reader.GetString("WM_WORKER_STAMP");

                    a_status = (ExecutionStatus)reader.GetInt32("WM_STATUS").Value;
                    a_userId = reader.GetString("WI_USER_ID");
                    a_nextTimer = reader.GetDateTime("WI_NEXT_TIMER");

                    return new Ticket(currentStateWO, workerStamp);
                }

                // When no row exists for the instance, every out value gets its default and
                // Ticket.Empty is returned, so callers see Ticket.Empty rather than null.
                a_status = default(ExecutionStatus);
                a_userId = null;
                a_nextTimer = null;

                return Ticket.Empty;
            }
        }
    }
}
