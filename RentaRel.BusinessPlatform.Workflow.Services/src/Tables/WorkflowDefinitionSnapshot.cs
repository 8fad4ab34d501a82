/*
 * Constants for the workflow definition snapshot table, its view vwWorkflowDefinitionSnapshot and
 * four WDS_-prefixed columns, e.g. WDS_VERSION_ID.
 */
namespace RentaRel.BusinessPlatform.Workflow.Services.Tables
{
  public static class WorkflowDefinitionSnapshot
  {
    public const string TABLE_NAME = "WORKFLOW_DEFINITION_SNAPSHOT";
    const string VIEW_PREFIX = "vw";
    public const string VIEW_NAME = VIEW_PREFIX + "WorkflowDefinitionSnapshot";

    /// <summary>
    /// Private prefix; changing it renames every column constant below.
    /// </summary>
    const string PREFIX = "WDS_";

    public const string ID = PREFIX + "ID";
    public const string DEFINITION = PREFIX + "DEFINITION";
    public const string VERSION_ID = PREFIX + "VERSION_ID";
    public const string CREATED = PREFIX + "CREATED";
  }
}
