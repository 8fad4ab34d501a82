// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;
using System.Data;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;

namespace RentaRel.WorkflowStateMachine.Impl.Lock
{
  /// <summary>
  /// Reads an instance's status and error from WORKFLOW_MONITOR.
  /// </summary>
  public class LockService : ILockService, IEventSubscriber
  {
    public LockService(IWorkflow a_workflow, Guid a_instanceId)
    {
      InstanceId = a_instanceId;
    }

    public Guid InstanceId { get; }

    protected IDataContext LockingDataContext => DataContext.Current("WORKFLOW_PERSISTENCE");

    public virtual void Subscribe(IStateMachine a_machine)
    {
      a_machine.OperationException += (s, e) => LockingDataContext.ExecuteNonQuery(
        "UPDATE WORKFLOW_MONITOR SET WM_STATUS=@WM_STATUS,WM_EXCEPTION=@WM_EXCEPTION,WM_EXCEPTION_OPERATION=@WM_EXCEPTION_OPERATION WHERE WM_INSTANCE_ID=@WM_INSTANCE_ID",
        new ADOParameter("WM_STATUS", (int)ExecutionStatus.Exception, DbType.Int32),
        new ADOParameter("WM_EXCEPTION", e.Exception?.ToString(), DbType.String),
        new ADOParameter("WM_EXCEPTION_OPERATION", e.CurrentState?.CurrentOperation, DbType.String),
        new ADOParameter("WM_INSTANCE_ID", InstanceId, DbType.Guid));
    }

    public ExecutionStatus GetStatus()
    {
      var value = LockingDataContext.ExecuteScalar("SELECT WM_STATUS FROM WORKFLOW_MONITOR WHERE WM_INSTANCE_ID=@WM_INSTANCE_ID",
        new ADOParameter("WM_INSTANCE_ID", InstanceId, DbType.Guid));
      return value == null ? ExecutionStatus.None : (ExecutionStatus)Convert.ToInt32(value);
    }

    public string GetException()
    {
      return LockingDataContext.ExecuteScalar("SELECT WM_EXCEPTION FROM WORKFLOW_MONITOR WHERE WM_INSTANCE_ID=@WM_INSTANCE_ID",
        new ADOParameter("WM_INSTANCE_ID", InstanceId, DbType.Guid)) as string;
    }
  }
}
