/*
 * Evaluates the configured formula against the action's configuration when executed and discards
 * the returned value.
 */
using RentaRel.BusinessPlatform.Common.ComponentFactory;
using RentaRel.BusinessPlatform.Forms.ActionData;

namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{
    public class ExecuteFormulaAction : FormAction<ExecuteFormulaActionData>
    {
        protected override void ExecuteAction()
        {
            Data.Formula.CalculateTypedValue(Configuration);
        }
    }
}
