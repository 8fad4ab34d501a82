/*
 * Accepts exactly one selected element. More than one is rejected with a warning shown to the user
 * at once instead of being added to a_messages. No selection is handled as in the multiple
 * selection checker, with a node, empty-list or row message depending on the caller.
 */
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.Framework.UserMessages;
using RentaRel.BusinessPlatform.Lists.ActionData;

namespace RentaRel.BusinessPlatform.Web.Actions
{
    internal class SingleSelectionConditionChecker<T> : SelectionDependendConditionChecker<T> where T : BaseListActionData
    {
        internal SingleSelectionConditionChecker(ListAction<T> a_action)
            : base(a_action)
        {
        }

        internal override bool CheckSelection(Web.Actions.ExecutionContext.ListExecutionContext a_context, List<string> a_messages)
        {
            if (a_context.SelectedElements.Length > 1)
            {
                // a_messages stays unchanged for this case; the warning, with an empty second
                // argument, is the only feedback.
                UserMessage.ShowWarning(Localization.OperationCannotBePerformedOnMoreThanOneElement, string.Empty);
                return false;
            }

            if (a_context.SelectedElements.Length == 0)
            {
                if (a_context.CallingControl is WebTreeView)
                {
                    a_messages.Add(Localization.PleaseSelectANode);
                }
                else
                {
                    if (a_context.ListViewer.IsEmpty == true)
                    {
                        a_messages.Add(a_context.ListViewer.ListDefinition.EmptyListMessage.GetValue(a_context.ListViewer));
                    }
                    else
                    {
                        
                        a_messages.Add(Localization.PleaseSelectARow);
                    }
                }

                return false;
            }

            return true;
        }
    }
}
