/*
 * Pairs an action handler with the web control that triggers it, copying the handler's container
 * name and reload kind for a later refresh. Only an ActionDynamicHandler fills the properties; any
 * other handler leaves them all null or default. When the action's navigation arguments carry
 * popup arguments that refresh the upper interaction explorer with a named container, a second
 * assignment is chained in PopupHandler. That assignment is built from the popup arguments and
 * tied to the same control.
 */
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;

namespace RentaRel.BusinessPlatform.Common.Web
{
    public class HandlerControlAssignment
    {
        public WebControl Control { get; private set; }
        public string ControlId { get; private set; }
        public string NameOfContainerToRefresh { get; private set; }
        public ReloadKinds ReloadKind { get; private set; }
        public ActionDynamicHandler ActionHandler { get; }
        public HandlerControlAssignment PopupHandler { get; private set; }

        public HandlerControlAssignment(DynamicHandler handler, WebControl control, string controlId = null)
        {
            ActionHandler = handler as ActionDynamicHandler;
            if (ActionHandler != null)
            {
                NameOfContainerToRefresh = ActionHandler.NameOfContainerToRefresh;
                ReloadKind = ActionHandler.ReloadKind;
                Control = control;
                ControlId = controlId;

                var navArgs = ActionHandler.ActionData as INavigationArgs;
                if (navArgs != null && navArgs.PopupArgs != null && 
                    navArgs.PopupArgs.ObjectToRefresh == ObjectsToRefresh.UpperInteractionExplorer && !string.IsNullOrEmpty(navArgs.PopupArgs.NameOfContainerToRefresh))
                {
                    PopupHandler = new HandlerControlAssignment(navArgs.PopupArgs, control);
                }
            }
        }

        /// <summary>
        /// Popup assignments leave ActionHandler and PopupHandler null, so the chain is at most one
        /// level deep.
        /// </summary>
        private HandlerControlAssignment(IPopupArgs popupArgs, WebControl control)
        {
            NameOfContainerToRefresh = popupArgs.NameOfContainerToRefresh;
            ReloadKind = PopupHelper.ReloadKindMappings(popupArgs.ObjectToRefresh);

            Control = control;
            // Uses the first child's client ID when the control has children, else its own, plus a
            // suffix: a first child with ClientID grid1 gives grid1|popup.
            ControlId = (control.Controls.Count > 0 ? control.Controls[0] : control).ClientID + "|popup";
        }
    }
}
