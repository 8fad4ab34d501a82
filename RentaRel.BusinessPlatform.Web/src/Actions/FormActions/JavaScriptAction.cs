/*
 * Adds the configured JavaScript to the current page, but only when its execution mode is
 * AfterViewLoaded. Other modes do nothing here.
 */
namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{
    using Common.ActionFramework;
    using Common.Web.Utility;
    using Forms.ActionData;

    public class JavaScriptAction : FormAction<JavaScriptActionData>
    {
        protected override void ExecuteAction()
        {
            if (Data.ExecutionMode == JavaScriptExecutionMode.AfterViewLoaded)
            {
                JsArgumentsHelper.AddSimpleJs(Context.CurrentPage, Data.JavaScript);
            }
        }
    }

}
