/*
 * Accepts a selection of any size except zero. For an empty selection, the message depends on the
 * caller: a tree view asks for a node, an empty list shows the list definition's own empty-list
 * message, and any other list asks for a row. The method then returns false. Messages are only
 * added to a_messages and are not shown here.
 */
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.BusinessPlatform.Lists.ActionData;

namespace RentaRel.BusinessPlatform.Web.Actions
{
    internal class MultipleSelectionConditionChecker<T> : SelectionDependendConditionChecker<T> where T : BaseListActionData
    {
        internal MultipleSelectionConditionChecker(ListAction<T> a_action)
            : base(a_action)
        {
        }

        internal override bool CheckSelection(ListExecutionContext a_context, List<string> a_messages)
        {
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
