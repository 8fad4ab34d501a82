using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.Framework.Formula;

namespace RentaRel.BusinessPlatform.Workflow.Formula
{
  /// <summary>
  /// Formula configurations of workflows.
  /// </summary>
  public static class WorkflowFormulaExtensions
  {
    /// <summary>
    /// Creates a configuration with no workflow data in it.
    /// </summary>
    public static FormulaConfiguration CreateEmptyWorkflowFormulaConfiguration()
    {
      return new FormulaConfiguration();
    }

    /// <summary>
    /// Gets a dynamic value computed in an empty workflow configuration.
    /// </summary>
    public static T GetWorkflowValueWithEmtpyConfiguration<T>(this DynamicValue<T> a_value)
    {
      return a_value.GetValue(new FormulaValueContext(CreateEmptyWorkflowFormulaConfiguration()));
    }
  }
}
