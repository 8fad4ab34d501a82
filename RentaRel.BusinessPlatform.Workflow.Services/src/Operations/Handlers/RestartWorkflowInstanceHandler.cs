/*
 * Restarts a workflow instance from its start. Before any database call it builds the instance's
 * default input data from the workflow snapshot and the stored activation data, then serializes
 * it. The serialized data and the instance id go to a restart stored procedure. Only when the
 * procedure returns 1 does the handler log and send a StartTrigger to the runtime, so the instance
 * runs again under the requesting user. Any other result does nothing.
 */
using System;
using System.Data;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Hosting;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages;
using RentaRel.Framework.Data.ADO;
using RentaRel.Framework.Log;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Impl.Persistence;
using RentaRel.WorkflowStateMachine.Runtime;
using RentaRel.WorkflowStateMachine.Runtime.Variables.Collections;

namespace RentaRel.BusinessPlatform.Workflow.Services.Operations.Handlers
{
	class RestartWorkflowInstanceHandler : WorkflowOperationsHandlerBase<RestartWorkflowInstanceMessage>
	{

		private const string RestartWorkflowInstance = "RestartWorkflowInstance";
		/// <summary>
		/// These three dependencies are set once in the constructor, are never null, and are used
		/// only when building the restart data.
		/// </summary>
		protected IWorkflowInstanceInformation InstanceInformation { get; private set; }
		protected IWorkflowActivationRequestPersister ActivationRequestPersister { get; private set; }
		protected IStateDataSerializer StateDataSerializer { get; private set; }

		public RestartWorkflowInstanceHandler(IWorkflowRuntime a_workflowRuntime, ITaskCloseService a_taskCloseService, IWorkflowInstanceInformation a_instanceInformation, IWorkflowActivationRequestPersister a_activationRequestPersister, IStateDataSerializer a_stateDataSerializer)
			: base(a_workflowRuntime, a_taskCloseService)
		{
			// Rejecting nulls here lets ExecuteRestartWorkflowInstance use the dependencies
			// without checks.
			if (a_instanceInformation == null) throw new ArgumentNullException("a_instanceInformation");
			if (a_activationRequestPersister == null) throw new ArgumentNullException("a_activationRequestPersister");
			if (a_stateDataSerializer == null) throw new ArgumentNullException("a_stateDataSerializer");

			InstanceInformation = a_instanceInformation;
			ActivationRequestPersister = a_activationRequestPersister;
			StateDataSerializer = a_stateDataSerializer;
		}

		public override void Handle(RestartWorkflowInstanceMessage a_message, Guid a_workflowInstanceId, string a_userId)
		{
			var result = ExecuteRestartWorkflowInstance(a_workflowInstanceId, a_userId);

			switch (result)
			{
				// Only a result of exactly 1 starts the instance again; other values and null are
				// ignored.
				case 1:
					{
						Logger.LogInfo(LogComponent, Resources.Lang.WorkflowServices.Proces0ZostalZrestartowanyOdPoczatkuPrzezUzytkownikaOId1, null, a_workflowInstanceId, a_userId);
						
						// ContinueWorkflow runs only after the procedure has accepted the restart,
						// so the runtime is driven only for instances that the database accepted.
						WorkflowRuntime.ContinueWorkflow(a_workflowInstanceId, new StartTrigger(), a_userId);
					}

					break;
			}
		}

		private int? ExecuteRestartWorkflowInstance(Guid a_workflowInstanceId, string a_userId)
		{
			var dataContext = GetOperationsDataContext();

			#region //serializacja task-a

			// These steps run before the command is built, so if any of them throws, the stored
			// procedure never runs. The workflow from the snapshot turns the persisted activation
			// data into input data. That data is flattened to a string-keyed dictionary and
			// serialized into the @Data payload.
			var instanceSnapshot = InstanceInformation.GetWorkflowSnapshot(a_workflowInstanceId);
			var activationData = ActivationRequestPersister.GetData(a_workflowInstanceId);
			var defaultInputData = instanceSnapshot.Workflow.PrepareInputData(activationData);
			var defaultInputDataDict = defaultInputData.ToStringKeyDictionary();
			var taskData = StateDataSerializer.Serialize(defaultInputDataDict);
			 
			#endregion

			var command = dataContext.GetCommand();
			command.CommandText = RestartWorkflowInstance;
			command.CommandType = CommandType.StoredProcedure;

			var result = dataContext.ExecuteScalar(command,
				new ADOParameter("@WorkflowInstanceId", a_workflowInstanceId, DbType.Guid),
				new ADOParameter("@Data", taskData ?? (object)DBNull.Value, DbType.String)
				);

			// The same mapping as in the abort handler applies: DBNull gives null, and any other
			// value must unbox to int.
			return result == DBNull.Value ? (int?)null : (int?)result;
		}

	}
}
