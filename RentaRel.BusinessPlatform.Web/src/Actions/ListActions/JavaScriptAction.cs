/*
 * Runs a configured JavaScript snippet for a list, whether or not rows are selected, adding it to
 * the page only in delayed execution mode.
 */
namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
   using Common.ActionFramework;
   using Common.Web.Utility;
   using Lists.ActionData;
   using ExecutionContext;

   public class JavaScriptAction : ListAction<JavaScriptActionData>
   {
      public override SelectionMode SupportedSelectionMode
      {
         get
         {
            return SelectionMode.SelectionIndependent;
         }
      }

      protected override void ExecuteAction()
      {
         // Other execution modes add nothing to the page here.
         if( this.Data.ExecutionMode == JavaScriptExecutionMode.DelayedExecution )
            JsArgumentsHelper.AddSimpleJs( this.Context.CurrentPage, this.Data.JavaScript );
      }
   }
}
