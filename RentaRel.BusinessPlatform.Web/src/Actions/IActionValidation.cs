using System;
using RentaRel.BusinessPlatform.Forms.Web.Validation;

namespace RentaRel.BusinessPlatform.Web.Actions
{
    /// <summary>
    /// An action validating the form before it runs (a composite action validates with each of its actions).
    /// </summary>
    public interface IActionValidation
    {
        bool ValidateOnly(bool a_isPostAction, Func<bool, bool, ControlErrorList> a_valFun, bool a_wasAnyActionHandled);

        ControlErrorList ValidateErrors(bool a_isPostAction, bool a_wasAnyActionHandled);
    }
}
