/*
 * Gives every button that has a confirmation dialog localized texts for the dialog title and its
 * OK and Cancel buttons; buttons without a dialog are left unchanged.
 */
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;

namespace RentaRel.BusinessPlatform.Web.Actions.Visitors
{
    public sealed class ConfirmationDialogInitialization : IVisitor
    {
        public void Visit(ActionDataButton a_button)
        {
            if (a_button.ConfirmationDialog != null)
            {
                a_button.ConfirmationDialog.Title = Localization.ConfirmationOfTheOperation;
                a_button.ConfirmationDialog.OKText = Localization.Ok;
                a_button.ConfirmationDialog.CancelText = Localization.Cancel;
            }
        }
    }
}
