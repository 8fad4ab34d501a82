/*
 * Dispatches navigation to an element according to the requested form open type, calling the
 * NavigationManager method that matches it with the current HTTP context, the context's navigation
 * control or the popup arguments. The execution context supplies a sender id for the popup and
 * docked cases. Both the navigation arguments and the context must be non-null.
 */
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.ExecutionContext;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.BusinessPlatform.Web.Resources.Lang;

namespace RentaRel.BusinessPlatform.Web.Actions
{
    class ActionHelper
    {
        internal static void NavigateToElement<T>(T a_navigationData, INavigationArgs a_navigationType, WebExecutionContext a_context, IFormulaValueContext formulaValueContext = null)
            where T : EventArgNavigation
		{
            // Both checks run before the switch, so a null argument fails before any navigation
            // starts, even for open types that never read the context.
            if (a_navigationType == null)
            {
                throw new System.ArgumentNullException("a_navigationType", Resources.Lang.Web.BrakParametrowDoNawigacji);
            }
            if (a_context == null)
            {
                throw new System.ArgumentNullException("a_context", Resources.Lang.Web.BrakKontekstuWykonaniaNawigacji);
            }
            switch (a_navigationType.FormOpenType)
            {
                case FormOpenType.Popup:
                    NavigationManager.RedirectToElement<T>(a_navigationData, System.Web.HttpContext.Current, false);
                    break;
                case FormOpenType.NewTab:
                    NavigationManager.PopupElement<T>(a_navigationData,System.Web.HttpContext.Current,a_navigationType.PopupArgs, GetSenderId(a_context), formulaValueContext);
                    break;
                case FormOpenType.RedirectedPageInNewTab:
					NavigationManager.OpenBrowserTab(a_navigationData,System.Web.HttpContext.Current);
                    break;
				case FormOpenType.CurrentTab:										
                    NavigationManager.SwitchElement<T>(a_navigationData, a_context.NavigationControl);
                    break;
                case FormOpenType.Docked:
                    // A docked panel is tied to the grid id when the action runs from a list, and
                    // to the sender control's unique id otherwise.
                    NavigationManager.PopupInPanel(a_navigationData, System.Web.HttpContext.Current, a_navigationType.PopupArgs, a_context is ListExecutionContext? (a_context as ListExecutionContext)?.ListViewer.GridId : GetSenderId(a_context), formulaValueContext);
                    break;
                // Any other open type takes this path through the context's navigation control.
                // Switch is one such type, since it has no case of its own.
                default:
                    NavigationManager.NavigateToElement<T>(a_navigationData, a_context.NavigationControl);
                    break;
            }
        }
	    /// <summary>
	    /// Reads the unique id that the action's Context setter copies from the sender; it is null
	    /// when the sender is not a WebControl.
	    /// </summary>
	    private static string GetSenderId(WebExecutionContext webExecutionContext) {
	        return webExecutionContext.SenderUniqueId;
	    }
    }
}
