/*
 * Constants naming the workflow component table, its vw-prefixed view and its WC_-prefixed columns
 * such as WC_ADDRESS and WC_TIMESTAMP.
 */
namespace RentaRel.BusinessPlatform.Workflow.Services.Tables
{
  public static class WorkflowComponent
  {
    public const string TABLE_NAME = "WORKFLOW_COMPONENT";
    const string VIEW_PREFIX = "vw";
    public const string VIEW_NAME = VIEW_PREFIX + "WorkflowComponent";

    /// <summary>
    /// Private, so callers see only the composed names such as WC_COMPONENT_TYPE.
    /// </summary>
    const string PREFIX = "WC_";

    public const string ID = PREFIX + "ID";
    public const string NAME = PREFIX + "NAME";
    public const string OWNER_ID = PREFIX + "OWNER_ID";
    public const string ADDRESS = PREFIX + "ADDRESS";
    public const string TIMESTAMP = PREFIX + "TIMESTAMP";
    public const string COMPONENT_TYPE = PREFIX + "COMPONENT_TYPE";
  }
}
