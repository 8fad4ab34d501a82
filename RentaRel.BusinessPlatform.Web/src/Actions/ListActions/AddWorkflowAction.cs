/*
 * Starts workflow instances from a list action. With ForceElementSelection, one workflow is
 * started for each selected element, after that element is stored under SELECTED_ID in the
 * configuration; otherwise a single workflow is started. When a structure version is set, each
 * start first creates and commits a new data element and feeds it to the workflow input mappings.
 * Afterwards the action either navigates to the workflow view of the last started instance or
 * shows an optional message.
 */
using System;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.DataModule.DataAccess;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Forms;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Web.Workflow;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Exceptions;
using RentaRel.BusinessPlatform.Workflow.Navigation;
using RentaRel.Framework.Log;
using RentaRel.Framework.UserMessages;
using RentaRel.BusinessPlatform.Workflow;

namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
    public class AddWorkflowAction : ListAction<AddWorkflowActionData>
    {
        private readonly IUserManager m_userManager;
        private readonly IWorkflowActivator m_workflowActivator;
        private readonly IDataAccess m_dataAccess;

        /// <summary>
        /// Forced selection allows several rows here because ExecuteAction loops over all selected
        /// elements.
        /// </summary>
        public override SelectionMode SupportedSelectionMode
        {
            get
            {
                if (Data.ForceElementSelection)
                {
                    return SelectionMode.Multiple;
                }

                return SelectionMode.SelectionIndependent;
            }
        }

        /// <summary>
        /// The data access passed here is the one CreateElement saves and commits through.
        /// </summary>
        public AddWorkflowAction(IUserManager a_userManager,
                                 IWorkflowActivator a_workflowActivator,
                                 IDataAccess a_dataAccess)
        {
            m_userManager = a_userManager;
            m_workflowActivator = a_workflowActivator;
            m_dataAccess = a_dataAccess;
        }

        protected override void ExecuteAction()
        {
            Guid wflVersionId = Data.Workflow.GetValue(this).Id;
            Guid? dsVersionId = null;
            if (!Data.DsVersion.IsNullOrEmpty())
            {
                dsVersionId = Data.DsVersion.GetValue(this).Id;
            }

            IUserInfo user = m_userManager.GetCurrentUserInfo();
            // AsynchronousInvoke picks the activation request type and is also passed on to the
            // workflow view.
            WorkflowInvokeType invokeType = Data.AsynchronousInvoke ? WorkflowInvokeType.AsyncRequest : WorkflowInvokeType.Request;

            Guid instanceId= Guid.Empty;
            Lazy<RentaRel.WorkflowStateMachine.IStateRepresentation> state = null;

            if (Data.ForceElementSelection)
            {
                var selectedElements = Context.SelectedElements;

                // instanceId and state are overwritten on each pass, so with several selected
                // elements only the last started workflow reaches the workflow view.
                foreach (var selectedElement in selectedElements)
                {
                    // CreateWorkflow passes Configuration to the mappings, so the current element
                    // is stored there before each call.
                    Configuration.SetData(SELECTED_ID, selectedElement);
                    state = CreateWorkflow(wflVersionId, dsVersionId, user, invokeType, out instanceId);
                }
            }
            else
            {
                state = CreateWorkflow(wflVersionId, dsVersionId, user, invokeType, out instanceId);
            }

            if (Data.NavigateToWorkflowView)
            {
                // state.Value is read only here, when building the navigation data.
                var navigationData = new WorkflowNavigationData()
                                     {
                                         InstanceId = instanceId,
                                         WorkflowState = SlimStateRepresentationFactory.Create(state.Value),
                                         AsynchronousInvoke = Data.AsynchronousInvoke
                                     };
                ActionHelper.NavigateToElement(navigationData, Data, Context, this);
            }
            else
            {
                if (!Data.Message.IsNullOrEmptyOrDefault())
                {
                    UserMessage.ShowInfo(Data.Message.GetValue(this));
                }
            }
        }

        /// <summary>
        /// Creates an element of the given structure version, fills it from Mappings against the
        /// DsVersion structure, then saves and commits it. One commit therefore happens for every
        /// workflow started with a structure version.
        /// </summary>
        private IDataElement CreateElement(Guid a_versionId)
        {
            var dataElement = DmHelper.CreateDataElement(a_versionId, null);

            MappingsExecutorHelper.ExecuteMappings(m_dataAccess, dataElement, Data.DsVersion.GetValue(this), Data.Mappings, this.Configuration);

            m_dataAccess.Save(dataElement);
            m_dataAccess.Commit();
            
            return dataElement;
        }

        private Lazy<RentaRel.WorkflowStateMachine.IStateRepresentation> CreateWorkflow(Guid a_wflVersionId,
                                                               Guid? a_dsVersionId,
                                                               IUserInfo a_currentUserInfo,
                                                               WorkflowInvokeType a_invokeType,
                                                               out Guid a_instanceId)
        {
            // With a structure version, a freshly committed element is passed to the input
            // mappings; without one, the mappings run on the configuration alone.
            var data = a_dsVersionId.HasValue ? 
                                        MappingsExecutorHelper.ExecuteWorkflowInputMappings(a_wflVersionId, a_dsVersionId.Value, CreateElement(a_dsVersionId.Value), Data.InputMappings, Configuration) :
                                        MappingsExecutorHelper.ExecuteWorkflowInputMappings(a_wflVersionId, Data.InputMappings, Configuration);

            var parameters = new WorkflowActivationParameters(a_wflVersionId,
                                               a_currentUserInfo.ID.ToString(),
                                               a_invokeType,
                                               Priority.Normal,
                                               data);

          // The instance ID is read from the parameters because Activate returns only the lazy
          // state.
          a_instanceId = parameters.InstanceId;

          return m_workflowActivator.Activate(parameters);
        }

        public override void ExecuteIfAsynchronousPage()
        {
            // On any reload other than a complete one, navigating to the workflow view raises an
            // exception. Starting workflows without the view is still allowed.
            if (Context.ReloadKind != ReloadKinds.Complete)
            {
                if (Data.NavigateToWorkflowView)
                {
                    throw new Exception("Add workflow action with enabled process preview is not supported on asynchronous container. Action details: " + GetAdditionalActionInfo());
                }
            }
        }
    }
}
