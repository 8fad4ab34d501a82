/*
 * Holds the shared logic for messages that first update a workflow instance to a newer type
 * version and then perform a base operation. Handle runs the UpdateWorkflowInstance procedure with
 * a type id taken from a snapshot of the activated version. It logs when the procedure returns a
 * new type id. It then resolves the handler registered under the base message type's name and
 * hands it the same message. The TMessage : TBaseMessage constraint is what lets the derived
 * message be passed to that handler unchanged.
 */
using System;
using System.Data;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Hosting;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.Framework;
using RentaRel.Framework.Data.ADO;
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Workflow.Services.Operations.Handlers
{
	internal abstract class UpdateWorkflowInstanceHandlerBase<TMessage, TBaseMessage> : WorkflowOperationsHandlerBase<TMessage> where TMessage : TBaseMessage where TBaseMessage : WorkflowInstanceOperationsMessageBase
	{
		private const string UpdateWorkflowInstance = "UpdateWorkflowInstance";

		public UpdateWorkflowInstanceHandlerBase(IWorkflowRuntime a_workflowRuntime, ITaskCloseService a_taskCloseService, IWorkflowActivationRequestPersister a_activationRequestPersister, IWorkflowSnapshotService a_snapshotService)
			: base(a_workflowRuntime, a_taskCloseService)
		{
			if (a_activationRequestPersister == null)
				throw new ArgumentNullException(nameof(a_activationRequestPersister));
			if (a_snapshotService == null)
				throw new ArgumentNullException(nameof(a_snapshotService));

			ActivationRequestPersister = a_activationRequestPersister;
			SnapshotService = a_snapshotService;
		}

		protected IWorkflowActivationRequestPersister ActivationRequestPersister { get; }
		protected IWorkflowSnapshotService SnapshotService { get; }

		/// <summary>
		/// The base operation runs even when the update returned null. Its three-argument Handle is
		/// called directly, so that handler does not close the task itself. The task is closed
		/// once, by this handler's Handle(TaskMessage), after this method returns.
		/// </summary>
		public override void Handle(TMessage a_message, Guid a_workflowInstanceId, string a_userId)
		{
			var newTypeId = ExecuteUpdateWorkflowInstance(a_workflowInstanceId, a_userId);
			if(newTypeId != null)
				Logger.LogInfo(LogComponent, WorkflowServices.Proces0ZostalZaktualizowanyDoNajnowszejWersjiPrzezUzytkownika, null, a_workflowInstanceId, a_userId);

			// The cast throws InvalidCastException if the instance registered under that name is
			// not a WorkflowOperationsHandlerBase<TBaseMessage>.
			var handler = (WorkflowOperationsHandlerBase<TBaseMessage>)ObjectBuilder.GetInstance<ITaskMessageHandler>(typeof(TBaseMessage).Name);
			handler.Handle(a_message, a_workflowInstanceId, a_userId);
		}

		private Guid? ExecuteUpdateWorkflowInstance(Guid a_workflowInstanceId, string a_userId)
		{
			var dataContext = GetOperationsDataContext();

			var workflowTypeData = ActivationRequestPersister.GetVersion(a_workflowInstanceId);
			// Item1 of the stored version data selects the workflow type, and the Id of its
			// snapshot becomes @TypeId.
			var activatedVersion = SnapshotService.GetOrCreate(workflowTypeData.Item1);

			var command = dataContext.GetCommand();
			command.CommandText = UpdateWorkflowInstance;
			command.CommandType = CommandType.StoredProcedure;

			var queryResult = dataContext.ExecuteScalar(command,
				new ADOParameter("@WorkflowInstanceId", a_workflowInstanceId, DbType.Guid),
				new ADOParameter("@TypeId", activatedVersion.Id, DbType.Guid));

			if (queryResult != DBNull.Value)
				return (Guid?)queryResult;

			return null;
		}
	}
}
