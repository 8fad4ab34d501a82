/*
 * Evaluates the configured formula for its side effects and discards the result; it needs a single
 * selected element only when ForceElementSelection is set.
 */
using RentaRel.BusinessPlatform.Lists.ActionData;

namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
	public class ExecuteFormulaAction : ListAction<ExecuteFormulaActionData>
	{
		public override SelectionMode SupportedSelectionMode
		{
			get
			{
				if (Data.ForceElementSelection)
				{
					return SelectionMode.Single;
				}
				return SelectionMode.SelectionIndependent;
			}
		}

		protected override void ExecuteAction()
		{
			Data.Formula.CalculateTypedValue(Configuration);
		}
	}
}
