/*
 * Checks actions that run without regard to selected rows. Any selection, including none, is
 * accepted, and the optional condition is evaluated once for the action as a whole.
 */
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.BusinessPlatform.Lists.ActionData;

namespace RentaRel.BusinessPlatform.Web.Actions
{
    internal class SelectionIndependentConditionChecker<T> : ConditionChecker<T> where T : BaseListActionData
    {
        internal SelectionIndependentConditionChecker(ListAction<T> a_action)
            : base(a_action)
        {
        }

        internal override bool CheckSelection(ListExecutionContext a_context, List<string> a_messages)
        {
            return true;
        }

        internal override bool CheckCondition(BaseListActionData a_data, ListExecutionContext a_context, List<string> a_messages)
        {
            if (DynamicValue.IsNullOrEmpty(a_data.Condition))
            {
                return true;
            }

            // Unlike the selection-dependent checker, no SelectedId is set before evaluation, so
            // the condition sees whatever the configuration already holds.
            bool result = a_data.Condition.GetValue(m_action);

            if ((result == false) && (a_data.ConditionNotSatisfiedMessage.IsNullOrEmptyOrDefault() == false))
            {
                a_messages.Add(a_data.ConditionNotSatisfiedMessage.GetValue(m_action));
            }

            return result;
        }
    }
}
