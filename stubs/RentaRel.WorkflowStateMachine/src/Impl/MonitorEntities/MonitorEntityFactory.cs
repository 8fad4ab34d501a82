// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
namespace RentaRel.WorkflowStateMachine.Impl.MonitorEntities
{
  /// <summary>
  /// The column names of the monitor tables.
  /// </summary>
  public static class MonitorEntityFactory
  {
    public static class WorkflowMonitor
    {
      public const string WM_INSTANCE_ID = "WM_INSTANCE_ID";
      public const string WM_STATUS = "WM_STATUS";
      public const string WM_STATUS_CHANGED = "WM_STATUS_CHANGED";
      public const string WM_WORKER_STAMP = "WM_WORKER_STAMP";
    }
  }
}
