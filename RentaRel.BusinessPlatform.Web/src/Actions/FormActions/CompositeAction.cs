/*
 * Runs a configured list of form actions in order, as one action. The child actions are built
 * once, on first use of Commands, and cached, so validation and execution see the same instances.
 * Execution stops early when a cancelable child raises CanceledExecution, which sets Break.
 * Validation combines the form's own validation with the validation of every child that implements
 * IActionValidation, and raises the form's pre- and post-validation events around it.
 */
using System;
using System.Linq;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.CommandFramework;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Forms.ActionData;
using RentaRel.BusinessPlatform.Forms.Web.Validation;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{
    public class CompositeAction : FormAction<CompositeActionData>
    {
        private ICommand[] _commands;

        private bool Break { get; set; }

        private ICommand[] Commands
        {
            get
            {
                // Built lazily because Data and Context must be set first; each entry of
                // ActionList becomes one prepared command, in the same order.
                return _commands ?? (_commands = Data.ActionList.Select(x => (ICommand)ObjectBuilder
                                                               .GetInstance<IActionManagerHelper>()
                                                               .PrepareAction(x, Context)).ToArray());
            }

        }


        protected override void ExecuteAction()
        {
            // A failing validation error stops the whole list, so no child runs.
            if (IsAnyFailingError)
            {
                return;
            }
            foreach (var action in Commands)
            {
                // Checked before each next command, so the command that cancels still finishes and
                // only the ones after it are skipped.
                if (Break)
                {
                    break;
                }

                var cancelableAction = action as ICancelableAction;
                if (cancelableAction != null)
                {
                    // The handler is attached only for the duration of this child's Execute call,
                    // so only a cancellation during that call sets Break.
                    cancelableAction.CanceledExecution += CancelableActionOnCanceledExecution;
                }
                action.Execute();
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

        public override ControlErrorList ValidateErrors(bool a_isPostAction, bool a_wasAnyActionHandled)
        {
            // Validates the whole form without raising events, passing the negated post-action
            // flag and the calling control.
            return Context.Form.ValidateWithoutRaisingEvents(Data.ValidationType, Data.RequiedValidations,!a_isPostAction ,Context.CallingControl);
        }

        public override bool ValidateOnly(bool a_isPostAction, Func<bool, bool, ControlErrorList> a_valFun, bool a_wasAnyActionHandled)
        {
            // Pre-validation events fire only on the pass before the action, and only when no
            // other action has handled validation already.
            if (!a_isPostAction && !a_wasAnyActionHandled)
            {
                Context.Form.RaisePreValidationEvents(Data.ValidationType);
            }
            // The children's results are folded in with a non-short-circuit OR, so every child
            // validates even after an earlier failure. For example, base false and children false,
            // true, false gives true. Each child gets true as the handled flag.
            bool isAnyFailingError = base.ValidateOnly(a_isPostAction, ValidateErrors,a_wasAnyActionHandled);
            //just pretent that the error will be shown, as there are no direct calls for displaying validation errors for example in MD.
            isAnyFailingError = Commands.OfType<IActionValidation>().Aggregate(isAnyFailingError,
                   (current, actionData) =>
                       current |
                       actionData.ValidateOnly(a_isPostAction, actionData.ValidateErrors, true));
            // Post-validation events mirror the pre-validation condition, but on the pass after
            // the action.
            if (a_isPostAction && !a_wasAnyActionHandled)
            {
                Context.Form.RaisePostValidationEvents(this.Data, Data.ValidationType);
            }

            return isAnyFailingError;
        }
    }
}
