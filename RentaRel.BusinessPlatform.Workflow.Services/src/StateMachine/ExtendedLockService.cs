/*
 * Adds to the lock service one extra operation on the workflow monitor table, run through the base
 * class's locking data context. It changes only this instance's row, and only while that row is in
 * the Exception status.
 */
using System;
using System.Data;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.Framework.Log;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Impl.Lock;
using RentaRel.WorkflowStateMachine.Impl.MonitorEntities;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;

namespace RentaRel.BusinessPlatform.Workflow.Services.StateMachine
{
    class ExtendedLockService : LockService, IExtendedLockService
    {
        #region Variables

        /// <summary>
        /// The status is raised by the Completed value only where it still equals Exception, so a
        /// row with any other status is left as it is, and a second call after a successful one
        /// changes nothing. The status-changed time is set on the database server in UTC.
        /// </summary>
        private static readonly string Sm_setExceptionHandled =
            $"UPDATE WORKFLOW_MONITOR WITH (ROWLOCK)" +
            $" SET {MonitorEntityFactory.WorkflowMonitor.WM_STATUS}={MonitorEntityFactory.WorkflowMonitor.WM_STATUS}+{(int)ExecutionStatus.Completed}," +
            $"{MonitorEntityFactory.WorkflowMonitor.WM_STATUS_CHANGED}=SYSUTCDATETIME()" +
            $" WHERE {MonitorEntityFactory.WorkflowMonitor.WM_INSTANCE_ID}=@{MonitorEntityFactory.WorkflowMonitor.WM_INSTANCE_ID}" +
            $" AND {MonitorEntityFactory.WorkflowMonitor.WM_STATUS}={(int) ExecutionStatus.Exception}";

        #endregion
        #region Constructors

        public ExtendedLockService(IWorkflow a_workflow, Guid a_instanceId)
            : base(a_workflow, a_instanceId)
        { }

        #endregion
        #region Properties

        #endregion
        #region Functions

        /// <summary>
        /// Sets the execution state to ended.
        /// </summary>
        public void SetExceptionHandledStatus()
        {
            // The parameter name is prefixed with "@" so it matches the placeholder built into the
            // SQL text.
            this.LockingDataContext.ExecuteNonQuery(Sm_setExceptionHandled,
                new ADOParameter("@" + MonitorEntityFactory.WorkflowMonitor.WM_INSTANCE_ID, this.InstanceId, DbType.Guid));
        }

        #endregion
    }
}
