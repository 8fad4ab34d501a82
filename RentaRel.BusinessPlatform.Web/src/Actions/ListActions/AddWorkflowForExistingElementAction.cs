/*
 * Starts a workflow for one selected list element and turns the configured input mappings into the
 * workflow's start parameters. When a data-structure version is configured, the element's own
 * mappings are run and saved first, and the updated element then feeds the input mappings.
 * IsAllowed blocks the action while that element already has a workflow instance that has not
 * reached Finished. ExecuteAction activates the workflow as the current user, then either
 * navigates to the workflow view using the returned state or shows an optional info message. The
 * three injected services are kept in readonly fields that the constructor sets.
 */
using System;
using System.Collections.Generic;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.DataModule.DataAccess;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.BusinessPlatform.Web.Workflow;

using MappingsMechanismBLL.Executor;

using MappingsMechanismBLL.Mappings;
using MappingsMechanismProviders.DataModule;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Navigation;
using RentaRel.Framework;
using RentaRel.Framework.UserMessages;
using RentaRel.WorkflowStateMachine;

using AbstractDataAccess = MappingsMechanismBLL.DataAccess.AbstractDataAccess;

namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
	public class AddWorkflowForExistingElementAction : ListAction<AddWorkflowForExistingElementActionData>
	{
		public override SelectionMode SupportedSelectionMode
		{
			get { return SelectionMode.Single; }
		}

		public AddWorkflowForExistingElementAction
			(IWorkflowInstanceInformation a_workflowInstanceInformation, IUserManager a_userManager, IWorkflowActivator a_workflowActivator)
		{
			m_workflowInstanceInformation = a_workflowInstanceInformation;
			m_userManager = a_userManager;
			m_workflowActivator = a_workflowActivator;
		}

		protected override bool IsAllowed()
		{
			int id = GetId(Context.ElementId);

			// The running-instance check needs a structure version to look up the instance, so
			// without one the action is always allowed.
			if (!Data.DsVersion.IsNullOrEmpty())
			{
				Guid? workflowId = m_workflowInstanceInformation.GetWorflowInstanceId(id, Data.DsVersion.GetValue(this));
				if (workflowId is Guid)
				{
					// This relies on the ordering of ExecutionStatus: any status ordered before
					// Finished counts as still running and blocks a second start.
					if (m_workflowInstanceInformation.GetWorkflowStatus((Guid) workflowId) < ExecutionStatus.Finished)
					{
						UserMessage.ShowError(Data.WorkflowAlreadyRunnedMessage.GetValue(this));
						return false;
					}
				}
			}
			return true;
		}

		protected override void ExecuteAction()
		{
			var data = Data.Workflow.GetValue(this);
			IDictionary<string, object> initParams;
			// With a version, element mappings run and are committed before the input mappings
			// read the element. Without one, the shorter overload passes Guid.Empty, so no element
			// data source is registered.
			if (!Data.DsVersion.IsNullOrEmpty())
			{
				Guid dataStructVersion = Data.DsVersion.GetValue(this).Id;
				var element = ExecuteMappings(dataStructVersion);
				initParams = MappingsExecutorHelper.ExecuteWorkflowInputMappings(data.Id, dataStructVersion, element, Data.InputMappings, Configuration);
			}
			else
			{
				initParams = MappingsExecutorHelper.ExecuteWorkflowInputMappings(data.Id, Data.InputMappings, Configuration);
			}

			var user = m_userManager.GetCurrentUserInfo();

			// AsynchronousInvoke only chooses between AsyncRequest and Request; priority is always
			// Normal.
			WorkflowInvokeType invokeType = Data.AsynchronousInvoke
													? WorkflowInvokeType.AsyncRequest
													: WorkflowInvokeType.Request;

			var wokflowActivationParams = new WorkflowActivationParameters(data.Id, user.ID.ToString(),
				invokeType, Priority.Normal, initParams);

			// The returned state is used only to build the navigation data below.
			var state = m_workflowActivator.Activate(wokflowActivationParams);

			if (Data.NavigateToWorkflowView)
			{
				// The instance id is read back from the parameters object after Activate, not from
				// the returned state.
				ActionHelper.NavigateToElement(
						new WorkflowNavigationData
						{
							InstanceId = wokflowActivationParams.InstanceId,
							WorkflowState = SlimStateRepresentationFactory.Create(state.Value)
						},
						Data, Context, this);
			}
			else
			{
				if (!Data.Message.IsNullOrEmptyOrDefault())
				{
					UserMessage.ShowInfo(Data.Message.GetValue(this));
				}
			}
		}

		#region Private Methods

		private readonly IWorkflowInstanceInformation m_workflowInstanceInformation = null;
		private readonly IUserManager m_userManager = null;
		private readonly IWorkflowActivator m_workflowActivator = null;

		#region IDataElement ExecuteMappings(Guid a_structureId)

		/// <summary>
		/// Loads the selected element for the given structure and registers it as the only data
		/// source, keyed by its ElementDataSource. Each mapping collection then runs in list order
		/// against that element, so later collections see earlier changes.
		/// </summary>
		private IDataElement ExecuteMappings(Guid a_structureId)
		{
			var m_dataAccess = ObjectBuilder.GetInstance<IDataAccess>();
			var dataElement = DmHelper.GetDataElement(a_structureId, GetId(Context.ElementId), null);
			var elementDataAccess =
				new DataModuleDataAccesss(a_structureId, dataElement, m_dataAccess);
			var dataAccesses = new Dictionary<string, AbstractDataAccess>();
			dataAccesses.Add(elementDataAccess.ElementDataSource, elementDataAccess);
			foreach (var mappingsCollection in Data.Mappings)
			{
				var mappingsExecutor = new MappingsExecutor(mappingsCollection);
				mappingsExecutor.Execute(elementDataAccess, dataAccesses, Configuration);
			}

			// Save must come before Commit to persist the mapped values. The returned element is
			// the same in-memory instance that is passed on to the input mappings.
			m_dataAccess.Save(dataElement);
			m_dataAccess.Commit();
			return dataElement; ;
		}

		#endregion // IDataElement ExecuteMappings(Guid a_structureId)

		#endregion // Private Methods

	}
}
