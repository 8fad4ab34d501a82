/*
 * Opens a configured form for the current element. IsAllowed requires both a target form and an
 * element id; if either is missing it shows a message and stops. ExecuteAction evaluates the form
 * version, element id, mode, open type and parameters into FormNavigationData. It adds
 * scroll-reset or breadcrumb-clearing scripts when asked, then hands the data to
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

    public class NavigateToFormAction : FormAction<NavigateToFormActionData>
    {
        protected override bool IsAllowed()
        {
            if (Data.Form == null)
            {
                UserMessage.ShowError(Convert.ToString(Web.PodczasKonfiguracjiAkcjiNieZostalWskazanyDocelowyFormularz));
                return false;
            }

            if (Context.ElementId == null)
            {
                UserMessage.ShowWarning(Convert.ToString(Web.BrakZdefiniowanegoElementu));
                return false;
            }
            return true;
        }

        public override void ExecuteIfAsynchronousPage() 
        {
            // On an asynchronous container, only open types accepted by
            // IsFormOpenTypeAllowedForAsynchronousContainer may proceed. Any other open type
            // throws.
            if(Context.ReloadKind != ReloadKinds.None && IsFormOpenTypeAllowedForAsynchronousContainer(Data.FormOpenType) == false) { throw new Exception($"Navigate action with form open type {Data.FormOpenType} is not supported on asynchronous container. Action details: {GetAdditionalActionInfo()}"); }
        }

        protected override void ExecuteAction()
        {
            // With CustomIdMode.All, the element id is the fixed value -1 instead of the result of
            // GetProperElementId.
            var displayParams = new FormNavigationData
                                    {
                                        FormId = GetVersion(Data),
                                        ElementId =
                                            (Data.CustomIdMode == CustomIdMode.All)
                                                ? (object) (-1)
                                                : GetProperElementId(),
                                        FormMode = Data.Mode.GetValue(this),
                                        FormOpenType = Data.FormOpenType,
                                        Parameters = new InputParameters(Data.Parameters.CalculateParams(this, true))
                                    };
            if (displayParams.FormOpenType == FormOpenType.Content)
            {
                JsArgumentsHelper.AddSimpleJs(Context.CurrentPage, "WebForm_ResetScrollPosition();");
            }
            
            // ResetBreadcrumb is optional. When it is null or evaluates to false, the breadcrumb
            // trail is kept.
            if (Data.ResetBreadcrumb != null && Data.ResetBreadcrumb.GetValue(this))
            {
                JsArgumentsHelper.AddSimpleJs(Context.CurrentPage, "ArchITect.Breadcrumbs.clear();");
            }

            ActionHelper.NavigateToElement(displayParams, Data, Context, this);
        }

        /// <summary>
        /// An error while evaluating the form formula is rethrown as a FormException with a
        /// localized message, keeping the original as the inner exception.
        /// </summary>
        private VersionId GetVersion(NavigateToFormActionData a_ladPopup)
        {
            try
            {
                return a_ladPopup.Form.GetValue(this);
            }
            catch (Exception ex)
            {
                throw new FormException(Web.NieUdaloSieWyznaczycFormularzaNaPodstawieFormuly, ex);
            }
        }
    }

}
