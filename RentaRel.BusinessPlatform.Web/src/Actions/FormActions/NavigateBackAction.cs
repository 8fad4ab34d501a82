/*
 * Navigates back through the breadcrumb trail by registering a client script that calls the
 * breadcrumbs manager. It refuses asynchronous containers. It also swaps the visitor that adds a
 * breadcrumb for one that handles back navigation.
 */
namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common.ActionFramework;
    using Common.Web.ActionFramework;
    using Common.Web.Utility;
    using Forms.ActionData;
    using Visitors;

    public class NavigateBackAction : FormAction<NavigateBackActionData>
    {
        public override void ExecuteIfAsynchronousPage() 
        {
            // Any reload kind other than None throws, and the message includes the action details.
            if(Context.ReloadKind != ReloadKinds.None) { throw new Exception($"Navigate action is not supported on asynchronous container. Action details: {GetAdditionalActionInfo()}"); }
        }

        protected override void ExecuteAction()
        {
            JsArgumentsHelper.AddSimpleJs(Context.CurrentPage, "NavigationBackForm",
                                          "Mvc.Web.Breadcrumbs.manager.navigateBack();");
        }

        public override List<IVisitor> GetVisitors()
        {
            var visitors = base.GetVisitors();
            // Single throws unless the base list holds exactly one AddBreadcrumbVisitor.
            visitors.Remove(visitors.OfType<AddBreadcrumbVisitor>().Single());
            visitors.Add(new BreadcrumbNavigateBackVisitor());
            return visitors;
        }
    }

}
