/*
 * For each selected element id in turn, stores the id in the formula configuration and runs the
 * configured mappings on that element. Changes are saved, and the current form supplies extra data
 * sources. The optional message is shown once after all elements are processed.
 */
using System.Linq;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.Framework.UserMessages;

namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
	/// <summary>
	/// Action that executes mappings.
	/// </summary>
	public class ExecuteMappingsAction : ListAction<ExecuteMappingsActionData>
	{
		public override SelectionMode SupportedSelectionMode
		{
			get { return SelectionMode.Multiple; }
		}

		protected override void ExecuteAction()
		{
			var ids = Context.SelectedElements.Select(GetId);
			foreach (var id in ids)
			{
				// The id is set before each run so formulas inside the mappings can read the
				// current element; after the loop it holds the last id.
				Configuration.SetData(SELECTED_ID, id);
				MappingsExecutorHelper.ExecuteMappings(id, 
						Data.DsVersion.GetValue(this), 
						Data.Mappings, 
						Configuration,
						true,
						Context.Form);
			}
			var message = Data.Message.GetValueOrDefault(this);
			if (!string.IsNullOrEmpty(message))
			{
				UserMessage.ShowInfo(message);
			}
		}
	}
}
