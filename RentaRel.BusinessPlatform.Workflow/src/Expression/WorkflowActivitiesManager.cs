using RentaRel.BusinessPlatform.Guts.SecurityFormulaManager;

namespace RentaRel.BusinessPlatform.Workflow.Expression
{
  /// <summary>
  /// The formula functions of workflow activities; one shared instance.
  /// </summary>
  public sealed class WorkflowActivitiesManager : BaseFunctionProvider
  {
    public static readonly WorkflowActivitiesManager I = new WorkflowActivitiesManager();

    private WorkflowActivitiesManager()
    {
    }
  }
}
