/*
 * Toggles the form between edit and display mode. This works only when called from a form
 * navigation control. The form's current mode is flipped, and the new mode is written to both the
 * form viewer and the control's display info.
 */
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Forms.ActionData;
using RentaRel.BusinessPlatform.Web.Navigation.Interfaces.Controls;

namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{

    public class ChangeModeAction : FormAction<ChangeModeActionData>
    {

        protected override void ExecuteAction()
        {
            // Any other navigation context throws with a localized message.
            if (!(Context.NavigationControl is IFormNavigationControl))
                throw new System.Exception(Resources.Lang.Web.AkcjaWywolanaZNieodpowiedniegoKontekstu);

            var displayInfo = ((IFormNavigationControl)Context.NavigationControl).DisplayInfo;
            displayInfo.FormMode = Context.FormViewer.DisplayMode = (Context.Form.DisplayMode == DisplayMode.Edit ? DisplayMode.Display : DisplayMode.Edit);
        }

    }
}
