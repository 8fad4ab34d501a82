/*
 * Runs an action against a list. Execute resets ActionExecuted, fills the formula configuration
 * with list data, chooses a condition checker from SupportedSelectionMode, and cancels if the
 * selection, rights, the action's condition or permission fail. After the dynamic confirmation
 * check it runs the base execution, applies a reload or forced refresh to a hosting form, and only
 * then sets ActionExecuted. ConditionChecker is the abstract strategy: subclasses decide what
 * counts as a valid selection and condition, and its wrappers turn the collected messages into
 * warnings or errors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Lists.ControlDefinition;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.Framework.UserMessages;
using VTS2.Base.Expression;
using RentaRel.BusinessPlatform.Forms.Web.DynamicValues;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Breadcrumbs;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.Forms.Enums;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.Framework.Mvc.Breadcrumbs;

namespace RentaRel.BusinessPlatform.Web.Actions
{
    /// <summary>
    /// Represents an action related to list (for example delete selected items)
    /// </summary>
    [PartNotDiscoverable]
    public class ListAction<T> : BaseWebAction<T, ListExecutionContext>, ISelectionMode,
        IDynamicValueContext, IExpressionValueContext
        where T : BaseListActionData
    {
        /// <summary>
        /// Constant key for list definition
        /// </summary>
        const string LIST_DEFINITION = "ListDefinition";

        /// <summary>
        /// Key under which the list viewer itself is stored, only when one is present.
        /// </summary>
        const string LIST = "List";

        /// <summary>
        /// Constant key for element id
        /// </summary>
        internal const string SELECTED_ID = "SelectedId";

        /// <summary>
        /// Key for Context.SelectedElements, which is stored on every run, even when null.
        /// </summary>
        internal const string SELECTED_ELEMENTS = "SelectedElements";

        /// <summary>
        /// Key for Context.ParentId, stored only when a parent id exists.
        /// </summary>
        const string PARENT_ID = "ParentId";

        internal const string SELECTED_ROW = "SelectedRow";
        internal const string SELECTED_ROWS = "SelectedRows";

        public ListAction()
        {
        }

        /// <summary>
        /// Returns the type of selection mode that this action supports
        /// </summary>
        public virtual SelectionMode SupportedSelectionMode => SelectionMode.Single;

        /// <summary>
        /// Uses the list viewer's configuration when the action runs from a viewer, otherwise the
        /// base configuration.
        /// </summary>
        public override Framework.Formula.FormulaConfiguration Configuration
        {
            get 
            {
                if (Context.ListViewer != null)
                {
                    return Context.ListViewer.Configuration;   
                }
                return base.Configuration;
            }
        }

        /// <summary>
        /// Replaced on every Execute by EstablishConditionChecker before any check uses it.
        /// </summary>
        private ConditionChecker<T> checker;

        public override void Execute()
        {
            // Every early return below leaves ActionExecuted false; it becomes true only after the
            // base execution and refresh complete.
            Data.ActionExecuted = false; //resetting value.
            OnPreExecute();
            FillFormulaConfiguration();
            EstablishConditionChecker();
            BreadcrumbExtensions.Breadcrumbs(Context.CurrentPage).AddFlags(BreadcrumbFlag.AddToFirstMenuItem);
            // The checks short-circuit in order, so condition errors appear only when the
            // selection and rights checks passed. Unlike FormAction, the confirmation is
            // registered only after all checks succeed.
            if (!checker.CheckSelectionAndShowMessages(Context) || 
                !CheckRights() ||
                !checker.CheckConditionAndShowMessages(Data, Context) || !IsAllowed())
            {
                OnExecutionCanceled();
                return;
            }

            if (RegisterDynamicConfirmationIfNeeded(Context.CallingControl ?? Context.ListViewer))
            {
                return;
            }
            base.Execute();
            // Refresh applies only when the list is hosted in a form, and in both modes it happens
            // after base execution.
            if (Context.Form != null)
            {
                if (Data.RefreshData is RefreshDataSourceType.FormReload)
                {
                    Context.Form.OnFormReload();
                }
                else if (Data.RefreshData is RefreshDataSourceType.FullRefresh)
                {
                    Context.Form.IsForced = true;
                }
            }
            Data.ActionExecuted = true;
        }

        /// <summary>
        /// Produces a one-line identification of the list guid, selected element id, action type
        /// display name and action id.
        /// </summary>
        protected override string GetAdditionalActionInfo()
        {
            return string.Format("List Id: {0}, element Id: {1}, action name: {2}, action id: {3}",
                Context.CurrentListGuid,
                Context.ElementId,
                Data.GetType().GetDisplayName(),
                Data.Id);
        }

        /// <summary>
        /// The base data is filled first, then the list keys. The definition comes from the viewer,
        /// or from the version server cache by CurrentListGuid when there is no viewer. The
        /// selected id is stored as a string.
        /// </summary>
        protected override void FillFormulaConfiguration()
        {
            base.FillFormulaConfiguration();

            Configuration.SetData(LIST_DEFINITION, Context.ListViewer != null ? Context.ListViewer.ListDefinition : ListDefinition.LoadFromVersionServerCache(Context.CurrentListGuid));
            Configuration.SetData(SELECTED_ELEMENTS, Context.SelectedElements);

            if (Context.ListViewer != null)
            {
                Configuration.SetData(LIST, Context.ListViewer);
            }
            if (Context.ElementId != null)
            {
                Configuration.SetData(SELECTED_ID, Context.ElementId.ToString());
            }
            if (Context.ParentId != null)
            {
                Configuration.SetData(PARENT_ID, Context.ParentId);
            }

            // The parent data element is loaded and stored under its structure id only when a
            // viewer, a parent id and a parent structure are all present.
            if (Context.ListViewer != null && Context.ParentId != null && Context.ListViewer.ListDefinition.ParentStructure != null)
            {
                var parent = DmHelper.GetDataElement(Context.ListViewer.ListDefinition.ParentStructure.Id, Context.ParentId);
                Configuration.SetData(Context.ListViewer.ListDefinition.ParentStructure.Id, parent);
            }
        }

        /// <summary>
        /// Instantiates proper condition checking strategy
        /// </summary>
        private void EstablishConditionChecker()
        {
            // Each of the three selection modes maps to one checker: Single, Multiple or
            // SelectionIndependent.
            switch (SupportedSelectionMode)
            {
                case SelectionMode.Single:
                    checker = new SingleSelectionConditionChecker<T>(this);
                    break;
                case SelectionMode.Multiple:
                    checker = new MultipleSelectionConditionChecker<T>(this);
                    break;
                case SelectionMode.SelectionIndependent:
                    checker = new SelectionIndependentConditionChecker<T>(this);
                    break;
            }
        }

        #region IExpressionValueContext Members

        /// <summary>
        /// Expression runners are created directly from the expression, with a null argument for
        /// the group runner, so list actions supply no control-specific expression data.
        /// </summary>
        public ExpressionGroupRunner FillValueExpressionData(ValueExpression a_ve)
        {
            return a_ve.ExprGroup.CreateGroupRunner(null);
        }

        public ValueExpressionRunner FillExpressionGroupRunnerData(ValueExpression a_ve, 
            ExpressionGroupRunner a_egr)
        {
            return a_ve.CreateRunner(a_egr);
        }

        #endregion
    }

    #region Strategy implementation
    internal abstract class ConditionChecker<T> where T : BaseListActionData
    {
        protected ListAction<T> m_action;

        internal ConditionChecker(ListAction<T> a_action)
        {
            m_action = a_action;
        }

        /// <summary>
        /// Concrete class checks whether proper action can be run based on
        /// target control state. For example, it checks whether proper number of rows are selected 
        /// or data are available at all.
        /// </summary>
        /// <param name="a_context"></param>
        /// <param name="a_messages"></param>
        /// <returns></returns>
        internal abstract bool CheckSelection(ListExecutionContext a_context, List<string> a_messages);

        /// <summary>
        /// Concrete class checks whether proper action can be run based on action settings.
        /// For example, it checks whether pre executive condition is met.
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_context"></param>
        /// <param name="a_messages"></param>
        /// <returns></returns>
        internal abstract bool CheckCondition(BaseListActionData a_data, ListExecutionContext a_context, List<string> a_messages);

        /// <summary>
        /// Executes CheckSelection method and shows information to the user if neccessary
        /// </summary>
        /// <param name="a_context"></param>
        /// <returns></returns>
        internal bool CheckSelectionAndShowMessages(ListExecutionContext a_context)
        {
            // Collected messages are shown as warnings whether or not the check passed, and the
            // check's result is returned unchanged.
            var msgs = new List<string>();
            var retVal = CheckSelection(a_context, msgs);
            msgs.ForEach(a => UserMessage.ShowWarning(a));
            return retVal;  
        }

        /// <summary>
        /// Executes CheckCondition method and shows information to the user if neccessary
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_context"></param>
        /// <returns></returns>
        internal bool CheckConditionAndShowMessages(BaseListActionData a_data, ListExecutionContext a_context)
        {
            var msgs = new List<string>();
            var retVal = this.CheckCondition(a_data, a_context, msgs);
            // Duplicate condition messages are removed before display and shown as errors;
            // selection messages are not deduplicated.
            msgs.Distinct().ForEach(a => UserMessage.ShowError(a));
            return retVal;  
        }
    }
    #endregion Strategy implementation
}
