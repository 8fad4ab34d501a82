/*
 * Runs a configured list of button actions one after another on the same execution context. The
 * supported selection mode is the narrowest that every child accepts: SelectionIndependent if all
 * are independent, Multiple if each is multiple or independent, otherwise Single. Execution stops
 * before the next child when a child raises CanceledExecution, which sets Break. It also stops
 * when a child changes the number of selected elements, which is reported as an unmet condition
 * and cancels the composite.
 */
using System;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.CommandFramework;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.Framework;
using RentaRel.Framework.UserMessages;

namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
	public class CompositeAction : ListAction<CompositeActionData>
	{
		public override SelectionMode SupportedSelectionMode
		{
			get
			{
				var helper = ObjectBuilder.GetInstance<IActionManagerHelper>();
				if (Data.ActionList.TrueForAll(helper.IsActionSelectionIndependent))
				{
					return SelectionMode.SelectionIndependent;
				}
				if (Data.ActionList.TrueForAll(a_action => helper.IsActionMultiple(a_action) ||
				                                           helper.IsActionSelectionIndependent(a_action)))
				{
					return SelectionMode.Multiple;
				}
				return SelectionMode.Single;
			}
		}

		protected override void ExecuteAction()
		{
			int selectedElementsCount = Context.SelectedElements.Length;
			foreach (ButtonActionData bad in Data.ActionList)
			{
				// Break is checked before a child starts, so a child that cancels still finishes
				// its own Execute first.
				if (Break)
				{
					break;
				}
				var action = ObjectBuilder.GetInstance<IActionManagerHelper>().PrepareAction(bad, Context);
				var cancelableAction = action as ICancelableAction;
				if (cancelableAction != null)
				{
					cancelableAction.CanceledExecution += CancelableActionOnCanceledExecution;
				}
				((ICommand)action).Execute();
				
				// The count is compared with the value taken before the loop, so any child that
				// adds or removes selected elements stops all remaining children.
				if (Context.SelectedElements.Length != selectedElementsCount)
				{
					UserMessage.ShowError(Web.Resources.Lang.Web.ZeWzgleduNaNieSpelnionyWarunekWykonaniaAkcjiPrzerwanoWykonywanie);
					OnExecutionCanceled();
					break;
				}
				if (cancelableAction != null)
				{
					cancelableAction.CanceledExecution -= CancelableActionOnCanceledExecution;
				}
			}
		}

		private void CancelableActionOnCanceledExecution(object a_sender, EventArgs a_eventArgs)
		{
			Break = true;
		}

		private bool Break { get; set; }
	}
}
