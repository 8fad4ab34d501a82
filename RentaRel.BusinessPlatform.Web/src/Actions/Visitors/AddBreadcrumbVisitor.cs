/*
 * Visitors applied to action buttons. AddBreadcrumbVisitor adds a button as a pending breadcrumb
 * unless its action opens a new tab, a new window or a popup, or is a client script action set not
 * to add a breadcrumb step. BreadcrumbNavigateBackVisitor makes a button run the client-side
 * breadcrumb back navigation instead.
 */
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Breadcrumbs;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.ActionFramework;

namespace RentaRel.BusinessPlatform.Web.Actions.Visitors
{
    public class AddBreadcrumbVisitor : IVisitor
    {
        public void Visit(ActionDataButton button)
        {
            INavigationArgs navigationArgs = button.Action as INavigationArgs;
            if (navigationArgs != null)
            {
                // Navigation actions with any other open type fall through to AddPending.
                switch (navigationArgs.FormOpenType)
                {
                    case FormOpenType.NewTab:
                    case FormOpenType.NewTabWithoutRefresh:
                    case FormOpenType.NewWindow:
                    case FormOpenType.Popup:
                        return;
                }
            }
            else
            {
                // The script execution mode is checked only for actions that are not navigation
                // actions.
                IExtendedClientButtonActionData extendedClientButtonActionData = button.Action as IExtendedClientButtonActionData;
                if ((extendedClientButtonActionData != null) && (extendedClientButtonActionData.ExecutionMode == JavaScriptExecutionMode.ExecuteAndNotAddNextStepToBreadcrumb))
                {
                    return;
                }
            }

            Breadcrumbs.AddPending(button);
        }
    }
	
    public class BreadcrumbNavigateBackVisitor : IVisitor
    {
        public void Visit(ActionDataButton button)
        {
            button.JavaScriptHandler = "Mvc.Web.Breadcrumbs.manager.navigateBack()";
        }
    }
}
