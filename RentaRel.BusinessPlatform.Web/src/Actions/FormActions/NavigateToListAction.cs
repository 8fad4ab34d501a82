/*
 * Opens a configured list, optionally under the current element as its parent. IsAllowed only
 * checks that a list is configured, and shows the missing-target-form message otherwise.
 * ExecuteAction evaluates the list version, action filter and parameters into ListNavigationData.
 * It resets the scroll position for the Content open type and passes the data to
 * ActionHelper.NavigateToElement.
 */
namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{
    using System;
    using Common.ActionFramework;
    using Common.Navigation;
    using Common.Navigation.Data;
    using Common.Navigation.Parameters;
    using Common.Web.Utility;
    using Forms.ActionData;
    using Forms.Exceptions;
    using Framework.UserMessages;
    using Resources.Lang;
    using RentaRel.VersionServer;

    public class NavigateToListAction : FormAction<NavigateToListActionData>
    {
        protected override bool IsAllowed()
        {
            if (Data.List != null)
            {
                return true;
            }
            
            UserMessage.ShowError(Convert.ToString(Web.PodczasKonfiguracjiAkcjiNieZostalWskazanyDocelowyFormularz));
            return false;
        }

        public override void ExecuteIfAsynchronousPage() 
        {
            if(Context.ReloadKind != ReloadKinds.None && IsFormOpenTypeAllowedForAsynchronousContainer(Data.FormOpenType) == false) { throw new Exception($"Navigate action with form open type {Data.FormOpenType} is not supported on asynchronous container. Action details: {GetAdditionalActionInfo()}"); }
        }

        protected override void ExecuteAction()
        {
            object parent = null;
            // A missing element, or one whose id is 0, leaves ParentId null.
            if (Context.ElementId != null && GetId(Context.ElementId) != 0)
            {
                parent = GetProperElementId();
            }

            var displayParams = new ListNavigationData
                                    {
                                        ListId = GetVersion(Data),
                                        ParentId = parent,
                                        ActionFilter = Data.ActionFilter.GetValue(this),
                                        Parameters = new InputParameters(Data.Parameters.CalculateParams(this, true))
                                    };
            if (Data.FormOpenType == FormOpenType.Content)
            {
                JsArgumentsHelper.AddSimpleJs(Context.CurrentPage, "WebForm_ResetScrollPosition();");
            }
            ActionHelper.NavigateToElement(displayParams, Data, Context, this);
        }

        /// <summary>
        /// An evaluation error is rethrown as a FormException with the same localized message the
        /// form navigation uses.
        /// </summary>
        private VersionId GetVersion(NavigateToListActionData a_ladPopup)
        {
            try
            {
                return a_ladPopup.List.GetValue(this);
            }
            catch (Exception ex)
            {
                throw new FormException(Web.NieUdaloSieWyznaczycFormularzaNaPodstawieFormuly, ex);
            }
        }
    }

}
