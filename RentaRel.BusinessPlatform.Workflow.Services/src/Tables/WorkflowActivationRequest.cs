/*
 * Name constants for the workflow activation request table, its view and its thirteen columns,
 * composed at compile time from private prefixes.
 */
namespace RentaRel.BusinessPlatform.Workflow.Services.Tables
{
  public static class WorkflowActivationRequest
  {
    public const string TABLE_NAME = "WORKFLOW_ACTIVATION_REQUEST";
    const string VIEW_PREFIX = "vw";
    /// <summary>
    /// Resolves to vwWorkflowActivationRequest; public consts are copied into callers at compile
    /// time, so renaming one needs dependent assemblies rebuilt.
    /// </summary>
    public const string VIEW_NAME = VIEW_PREFIX + "WorkflowActivationRequest";
    
    /// <summary>
    /// Every column name starts with this prefix, e.g. DATE_ADDED becomes WAR_DATE_ADDED.
    /// </summary>
    const string PREFIX = "WAR_";

    public const string DATE_ADDED        = PREFIX + "DATE_ADDED";
    public const string DATA              = PREFIX + "DATA";
    public const string FIXED_WORKER      = PREFIX + "FIXED_WORKER";
    public const string OWNER_ID          = PREFIX + "OWNER_ID";
    public const string QUEUE_ID          = PREFIX + "QUEUE_ID";
    public const string ACTIVATION_STATUS = PREFIX + "ACTIVATION_STATUS";
    public const string INSTANCE_ID       = PREFIX + "INSTANCE_ID";
    public const string VERSION_ID        = PREFIX + "VERSION_ID";
    public const string VERSION_NAME      = PREFIX + "VERSION_NAME";
    public const string INVOKE_TYPE       = PREFIX + "INVOKE_TYPE";
    public const string EXCEPTION         = PREFIX + "EXCEPTION";
    public const string PARENT_INSTANCE_ID = PREFIX + "PARENT_INSTANCE_ID";
    public const string PARENT_OPERATION = PREFIX + "PARENT_OPERATION";
  }
}
