/*
 * Validation contract: a settable ValidateHandler delegate, client rule parameters, a get-only
 * IsValid flag, and the controls to validate.
 */
using System.Web.UI;
using System.Collections.ObjectModel;

namespace RentaRel.Framework.Web.Core.WebControls
{
	public interface IValidator
		: IValidatorMethod
	{
        ValidateHandler Validate { get; set; }
		Collection<ClientValidateParam> ValidateRules { get; }
		bool IsValid { get; }
		Collection<Control> ControlsToValidate { get; }
	}
}
