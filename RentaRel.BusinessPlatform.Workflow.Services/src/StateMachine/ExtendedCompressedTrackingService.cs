/*
 * Extends the compressed tracking service so it can read back stored execution events through a
 * stored procedure and record an extra tracking event when a user is attached to an idle instance.
 * Reading builds typed parameters for the instance and the optional filters, runs the procedure,
 * and yields each event paired with an id taken from the result row. Writing works through the
 * base class's subscription: this class adds one handler on top of it. Tracking save errors are
 * logged with the instance id by the HandleException override.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.Framework.Log;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Impl.Tracking;
using RentaRel.WorkflowStateMachine.Impl.Tracking.Compression;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.BusinessPlatform.Workflow.Variables;

namespace RentaRel.BusinessPlatform.Workflow.Services.StateMachine
{
    class ExtendedCompressedTrackingService : CompressedTrackingService, IExtendedTrackingService
    {
        #region Variables

        private const string LogComponent = "Workflow";
        private const string WT_ROW = "WT_ROW";
        private const string WT_DATE_FROM = "WT_DATE_FROM";
        private const string WT_DATE_TO = "WT_DATE_TO";
        private const string GetWorkflowExecutionEvents = "GetWorkflowExecutionEvents";
        /// <summary>
        /// Status value saved with the user-assignment event in Subscribe, so that event can be
        /// told apart from events saved with the machine's own statuses.
        /// </summary>
        private const ExecutionStatus UserAssignedStatus = (ExecutionStatus)8192;

        #endregion
        #region Constructors

        public ExtendedCompressedTrackingService(IWorkflow a_workflow, Guid a_instanceId, ITrackingDataSerializer a_dataSerializer, ITrackingDataCompressionService a_compressionService)
            : base(a_workflow, a_instanceId, a_dataSerializer, a_compressionService)
        { }
        #endregion
        #region Properties

        #endregion
        #region Functions

        /// <summary>
        /// This is an iterator, so the procedure only runs when the result is enumerated, and the
        /// reader stays open until enumeration ends or the enumerator is disposed. The optional
        /// tracking id and date filters that are null are sent as DBNull; the tracking id lets a
        /// caller fetch only events from a known point onward.
        /// </summary>
        public IEnumerable<KeyValuePair<int, ITrackingEvent>> GetExecutionEvents(int? a_executionIndex, long? a_startingFromTrackingId, DateTime? a_dateFrom, DateTime? a_dateTo)
        {
            var parameters = new[]
            {
                new TrackingService.ADOTrackingParameter("WorkflowInstanceId", this.InstanceId, DbType.Guid),
                new TrackingService.ADOTrackingParameter("ExecutionIndex", a_executionIndex, DbType.Int64),
                new TrackingService.ADOTrackingParameter("TrackingIdFrom", a_startingFromTrackingId ?? (object) DBNull.Value, DbType.Int64),
                new TrackingService.ADOTrackingParameter("DateFrom", a_dateFrom ?? (object) DBNull.Value, DbType.DateTime2),
                new TrackingService.ADOTrackingParameter("DateTo", a_dateTo ?? (object) DBNull.Value, DbType.DateTime2)
            };

            var command = this.TrackingDataContext.GetCommand();
            command.CommandText = GetWorkflowExecutionEvents;
            command.CommandType = CommandType.StoredProcedure;
            // Timeout in seconds, for long event histories.
            command.CommandTimeout = 180;

            using (var reader = this.TrackingDataContext.ExecuteReader(command, parameters))
            {
                while (reader.Read())
                {
                    // ReadOperationEvent reads the event columns of the current row; column index
                    // 5 below must be an int column in the procedure's result set.
                    var evt = this.ReadOperationEvent(reader);

                    int id = reader.GetInt32(5);

                    yield return new KeyValuePair<int, ITrackingEvent>(id, evt);
                }
            }
        }

        public override void Subscribe(IStateMachine a_machine)
        {
            // Calling the base first keeps its tracking handlers attached before the extra handler
            // below.
            base.Subscribe(a_machine);

            a_machine.TransactionCommitted += (s, e) =>
            {
                // Only commits that leave the instance Idle are checked; with a user id such as
                // "jdoe", Info["UserId"] is set to "jdoe" and an event is saved with
                // UserAssignedStatus, while a null or empty id saves nothing.
                if (e.CurrentState.CurrentStatus == ExecutionStatus.Idle)
                {
                    var userId = e.CurrentState.GetVariables().GetUserId();
                    if (!string.IsNullOrEmpty(userId))
                    {
                        e.CurrentState.TrackingData.Info["UserId"] = userId;
                        this.TrySaveOperationEvent(e.CurrentState, UserAssignedStatus);
                    }
                }
            };
        }

        /// <summary>
        /// The exception is logged at error level with the instance id and is not rethrown.
        /// </summary>
        protected override void HandleException(Exception a_exception)
        {
            Logger.LogError(LogComponent, WorkflowServices.WystapilBladPodczasZapisywaniaDanychTrackinguProcesuOId0, a_exception, this.InstanceId);
        }

        #endregion
    }
}
