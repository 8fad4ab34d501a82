/*
 * Shared condition checking for actions that depend on selected rows; the single and multiple
 * selection checkers add their own CheckSelection. CheckCondition first makes sure every selected
 * element is still among the list's filtered selected IDs. It then keeps only the elements whose
 * configured condition holds and writes that reduced set back into the context. Any exception is
 * logged with a diagnostic summary of the action and rethrown with that summary as its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Web.Actions
{
    using Web = RentaRel.BusinessPlatform.Web.Resources.Lang.Web;

    internal abstract class SelectionDependendConditionChecker<T> : ConditionChecker<T> where T : BaseListActionData
    {
        internal SelectionDependendConditionChecker(ListAction<T> a_action)
            : base(a_action)
        {
        }

        internal override bool CheckCondition(BaseListActionData a_data, ListExecutionContext a_context, List<string> a_messages)
        {
            try
            {
                if (a_context.ListViewer != null)
                {
                    var currentIds = a_context.ListViewer.GetFilteredSelectedIds();
                    // Duplicates are removed before counting, so an element selected twice counts
                    // once. Example: three distinct selected elements with only two IDs still
                    // present in the filtered list gives 2 < 3, and the check fails.
                    IEnumerable<object> terageddedElements = a_context.SelectedElements.Distinct();

                    if (currentIds.Length < terageddedElements.Count())
                    {
                        // The missing-element message is optional; the check fails whether or not
                        // it is set.
                        if (a_data.ElementDontExistMessage.IsNullOrEmptyOrDefault() == false)
                        {
                            a_messages.Add(a_data.ElementDontExistMessage.GetValue(m_action));
                        }

                        return false;
                    }
                }

                // SelectedElements is replaced by the subset that passes the condition, so this
                // call changes the context. Every element is evaluated, so one message can be
                // added for each failing element.
                a_context.SelectedElements = new List<object>(a_context.SelectedElements)
                    .FindAll(element => CheckSingleCondition(element, a_data, a_messages)).ToArray();

                // True only when at least one element passes; if every element fails, the action
                // is blocked.
                return a_context.SelectedElements.Length > 0;
            }
            catch (Exception ex)
            {
                Logger.LogError(ActionDiagnosticInformation());
                throw new Exception(ActionDiagnosticInformation(), ex);
            }
        }

        /// <summary>
        /// Builds a multi-line text with the action ID and type name and, from the context, the
        /// selected IDs and the element, list, form and parent identifiers, skipping any part whose
        /// object is null. If reading a value throws, the error is logged and the text gathered so
        /// far is returned.
        /// </summary>
        private string ActionDiagnosticInformation()
        {
            StringBuilder sb = new StringBuilder();
            if (m_action != null)
            {
                try
                {
                    sb.AppendLine(Web.InformacjeDiagnostyczneAkcji);

                    if (m_action.Data != null)
                    {
                        sb.AppendFormat(Web.IdentyfikatorAkcji0, m_action.Data.Id);
                        sb.AppendLine();

                        sb.AppendFormat(Web.NazwaAkcji0, m_action.Data.GetType().GetDisplayName());
                        sb.AppendLine();
                    }

                    if (m_action.Context != null)
                    {
                        sb.AppendFormat(Web.IdentyfikatoryZaznaczonychWierszy0, string.Join(";", m_action.Context.SelectedElements));
                        sb.AppendLine();

                        sb.AppendFormat(Web.IdentyfikatorElementuDanych0, m_action.Context.ElementId);
                        sb.AppendLine();

                        sb.AppendFormat(Web.IdentyfikatorWersjiListy0, m_action.Context.CurrentListGuid);
                        sb.AppendLine();

                        if (m_action.Context.Form != null)
                        {
                            sb.AppendFormat(Web.IdentyfikatorWersjiFormularza0, m_action.Context.Form.FormVersion);
                            sb.AppendLine();
                        }

                        if (m_action.Context.ListViewer != null)
                        {
                            if (m_action.Context.ListViewer.ListDefinition != null)
                            {
                                sb.AppendFormat(Web.IdentyfikatorListy0, m_action.Context.ListViewer.ListDefinition.Id);
                                sb.AppendLine();
                            }

                            sb.AppendFormat(Web.IdentyfikatorElementuNadrzednego0, m_action.Context.ListViewer.ParentId);
                            sb.AppendLine();

                            sb.AppendFormat(Web.IdentyfikatorObiektuNadrzednegoDlaListy0, m_action.Context.ListViewer.ParentVersionId);
                            sb.AppendLine();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(Web.BladPodczasPobieraniaInformacjiDiagnostycznychOAkcji, ex);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// With no condition, or an EmptyValue condition, every element passes. Otherwise the
        /// element's ID is stored as "SelectedId" in the configuration before evaluation, so the
        /// formula sees the element being checked; afterwards the value left there belongs to the
        /// last element checked.
        /// </summary>
        private bool CheckSingleCondition(object elementId, BaseListActionData a_data, List<string> a_messages)
        {
            if (a_data.Condition == null || a_data.Condition is EmptyValue<bool>)
            {
                return true;
            }

            m_action.Configuration.SetData("SelectedId", elementId.ToString());

            bool result = a_data.Condition.GetValue(m_action);

            if ((result == false) && (a_data.ConditionNotSatisfiedMessage.IsNullOrEmptyOrDefault() == false))
            {
                a_messages.Add(a_data.ConditionNotSatisfiedMessage.GetValue(m_action));
            }

            return result;
        }
    }
}
