/*
 * Constants for the workflow worker task table, its view and its twelve WWT_-prefixed columns,
 * composed at compile time from private prefixes.
 */
namespace RentaRel.BusinessPlatform.Workflow.Services.Tables
{
  public static class WorkflowWorkerTask
  {
    public const string TABLE_NAME = "WORKFLOW_WORKER_TASK";
    const string VIEW_PREFIX = "vw";
    /// <summary>
    /// VIEW_NAME resolves to vwWorkflowWorkerTask.
    /// </summary>
    public const string VIEW_NAME = VIEW_PREFIX + "WorkflowWorkerTask";

    /// <summary>
    /// Every column constant is this prefix plus a suffix, e.g. OWNED_UNTIL resolves to
    /// WWT_OWNED_UNTIL.
    /// </summary>
    const string PREFIX = "WWT_";

    public const string ID = PREFIX + "ID";
    public const string DATE_ADDED = PREFIX + "DATE_ADDED";
    public const string OBJECT = PREFIX + "OBJECT";
    public const string CLIENT_ADDRESS = PREFIX + "CLIENT_ADDRESS";
    public const string PRIORITY = PREFIX + "PRIORITY";
    public const string USER_ID = PREFIX + "USER_ID";
    public const string STATUS = PREFIX + "STATUS";
    public const string OWNER_ID = PREFIX + "OWNER_ID";
    public const string OWNED_UNTIL = PREFIX + "OWNED_UNTIL";
    public const string WORKFLOW_INSTANCE_ID = PREFIX + "WORKFLOW_INSTANCE_ID";
    public const string ASYNC = PREFIX + "ASYNC";
    public const string TYPE = PREFIX + "TYPE";
  }
}
