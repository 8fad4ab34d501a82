/*
 * Sends the browser back one breadcrumb step from a list. The action needs no selection and
 * refuses to run unless the page does a full reload. It swaps the standard breadcrumb-adding
 * visitor for a back-navigation one, and running it only queues a client-side script.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Lists;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.BusinessPlatform.Web.Actions.Messages;
using RentaRel.BusinessPlatform.Web.Actions.Visitors;
using RentaRel.BusinessPlatform.Web.Resources;
using RentaRel.Framework.UserMessages;

namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
	public class NavigateBackAction : ListAction<NavigateBackActionData>
	{
		#region Public Properties
		public override SelectionMode SupportedSelectionMode
		{
			get
			{
				return SelectionMode.SelectionIndependent;
			}
		}
		#endregion

		#region Public Functions
		public override void ExecuteIfAsynchronousPage()
		{
			// Any partial reload throws, so the action fails instead of emitting script into an
			// asynchronously refreshed container.
			if (Context.ReloadKind != ReloadKinds.FullReload)
			{
				throw new System.Exception(string.Format("Navigate action is not supported on asynchronous container. Action details: {0}", this.GetAdditionalActionInfo()));
			}
		}

		public override List<IVisitor> GetVisitors()
		{
			var visitors = base.GetVisitors();
			// Single throws when the base list holds no AddBreadcrumbVisitor or more than one, so
			// this override relies on exactly one being present.
			visitors.Remove(visitors.OfType<AddBreadcrumbVisitor>().Single());
			visitors.Add(new BreadcrumbNavigateBackVisitor());
			return visitors;
		}
		#endregion

		#region Protected Functions
		protected override void ExecuteAction()
		{
			JsArgumentsHelper.AddSimpleJs(Context.CurrentPage, "NavigationBackList", "Mvc.Web.Breadcrumbs.manager.navigateBack();");
		}
		#endregion
	}
}
