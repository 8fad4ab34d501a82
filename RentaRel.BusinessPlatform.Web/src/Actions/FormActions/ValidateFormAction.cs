/*
 * Runs the form's validation without saving. Every save attempt during the action is canceled, and
 * the validation outcome decides how a canceled execution ends.
 */
using System.Web.UI;
using RentaRel.BusinessPlatform.Forms.ActionData;
using RentaRel.BusinessPlatform.Forms.Web.EventArguments;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Forms.Web.Validation;

namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{
	public class ValidateFormAction : FormAction<ValidateFormActionData>
	{
		private bool _validationSuccess;

		protected override void OnDataSaving(object sender, DataSavingEventArgs eventArgs)
		{
			eventArgs.CancelSaving();
		}

		protected override void OnDataValidationCompleted(object sender, DataValidatedEventArgs eventArgs)
		{
			base.OnDataValidationCompleted(sender, eventArgs);
			// Success means the validation produced an empty error list.
			_validationSuccess = eventArgs.ErrorList.Count == 0;
		}

		protected override void OnExecutionCanceled()
		{
			// After a successful validation the action only detaches its save handler and skips
			// the base cancel handling.
			if (_validationSuccess)
				Context.Form.DataSaving -= OnDataSaving;
			else
			{
				base.OnExecutionCanceled();
				return;
			}
		}
	}
}
