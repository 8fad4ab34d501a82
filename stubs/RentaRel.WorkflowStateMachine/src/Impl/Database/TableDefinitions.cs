// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
namespace RentaRel.WorkflowStateMachine.Impl.Database
{
  /// <summary>WORKFLOW_INSTANCE: an instance's state and data.</summary>
  public static class WorkflowInstanceTableDefinition
  {
    public const string Table = "WORKFLOW_INSTANCE";
    public const string C_INSTANCE_ID = "WI_INSTANCE_ID";
    public const string C_TYPE_ID = "WI_TYPE_ID";
    public const string C_CURRENT_STATE = "WI_CURRENT_STATE";
    public const string C_CURRENT_DATA = "WI_CURRENT_DATA";
    public const string C_INSTANCE_CREATED = "WI_INSTANCE_CREATED";
    public const string C_STATE_CHANGED = "WI_STATE_CHANGED";
    public const string C_PRIMARY_DATA_ELEMENT_TABLE = "WI_PRIMARY_DATA_ELEMENT_TABLE";
    public const string C_PRIMARY_DATA_ELEMENT_ID = "WI_PRIMARY_DATA_ELEMENT_ID";
    public const string C_PRIMARY_DATA_ELEMENT_VERSION_ID = "WI_PRIMARY_DATA_ELEMENT_VERSION_ID";
    public const string C_USER_ID = "WI_USER_ID";
    public const string C_FORM_ID = "WI_FORM_ID";
    public const string C_NEXT_TIMER = "WI_NEXT_TIMER";
  }

  /// <summary>WORKFLOW_MONITOR: an instance's status, lock stamp and error.</summary>
  public static class WorkflowMonitorTableDefinition
  {
    public const string Table = "WORKFLOW_MONITOR";
    public const string C_INSTANCE_ID = "WM_INSTANCE_ID";
    public const string C_STATUS = "WM_STATUS";
    public const string C_STATUS_CHANGED = "WM_STATUS_CHANGED";
    public const string C_WORKER_STAMP = "WM_WORKER_STAMP";
    public const string C_WORKER_LOCKED = "WM_WORKER_LOCKED";
    public const string C_EXCEPTION = "WM_EXCEPTION";
    public const string C_EXCEPTION_OPERATION = "WM_EXCEPTION_OPERATION";
  }

  /// <summary>WORKFLOW_TRACKING: the steps of instances.</summary>
  public static class WorkflowTrackingTableDefinition
  {
    public const string Table = "WORKFLOW_TRACKING";
    public const string C_TRACKING_ID = "WT_TRACKING_ID";
    public const string C_INSTANCE_ID = "WT_INSTANCE_ID";
    public const string C_EXECUTION = "WT_EXECUTION";
    public const string C_OPERATION = "WT_OPERATION";
    public const string C_STATUS = "WT_STATUS";
    public const string C_DATE = "WT_DATE";
    public const string C_DATA = "WT_DATA";
  }

  /// <summary>WORKFLOW_EXECUTIONS: the runs of instances, from one tracking step to another.</summary>
  public static class WorkflowExecutionsTableDefinition
  {
    public const string Table = "WORKFLOW_EXECUTIONS";
    public const string C_INSTANCE_ID = "WE_INSTANCE_ID";
    public const string C_EXECUTION = "WE_EXECUTION";
    public const string C_TRACKING_ID = "WE_TRACKING_ID";
    public const string C_DATE_BEGIN = "WE_DATE_BEGIN";
    public const string C_DATE_END = "WE_DATE_END";
    public const string C_STATUS_BEGIN = "WE_STATUS_BEGIN";
    public const string C_STATUS_END = "WE_STATUS_END";
  }

  /// <summary>WORKFLOW_ACTIVATION_REQUEST: requests to start instances.</summary>
  public static class WorkflowActivationRequestTableDefinition
  {
    public const string Table = "WORKFLOW_ACTIVATION_REQUEST";
    public const string C_QUEUE_ID = "WAR_QUEUE_ID";
    public const string C_INSTANCE_ID = "WAR_INSTANCE_ID";
    public const string C_VERSION_ID = "WAR_VERSION_ID";
    public const string C_VERSION_NAME = "WAR_VERSION_NAME";
    public const string C_FIXED_WORKER = "WAR_FIXED_WORKER";
    public const string C_DATA = "WAR_DATA";
    public const string C_DATE_ADDED = "WAR_DATE_ADDED";
    public const string C_ACTIVATION_STATUS = "WAR_ACTIVATION_STATUS";
    public const string C_EXCEPTION = "WAR_EXCEPTION";
    public const string C_INVOKE_TYPE = "WAR_INVOKE_TYPE";
    public const string C_PARENT_INSTANCE_ID = "WAR_PARENT_INSTANCE_ID";
    public const string C_PARENT_OPERATION = "WAR_PARENT_OPERATION";
  }

  /// <summary>WORKFLOW_COMPONENT: the live components of the load-balanced network.</summary>
  public static class WorkflowComponentTableDefinition
  {
    public const string Table = "WORKFLOW_COMPONENT";
    public const string C_NAME = "WC_NAME";
  }

  /// <summary>WORKFLOW_DEFINITION_SNAPSHOT: the definitions instances run.</summary>
  public static class WorkflowDefinitionSnapshotTableDefinition
  {
    public const string Table = "WORKFLOW_DEFINITION_SNAPSHOT";
    public const string C_CREATED = "WDS_CREATED";
  }
}
