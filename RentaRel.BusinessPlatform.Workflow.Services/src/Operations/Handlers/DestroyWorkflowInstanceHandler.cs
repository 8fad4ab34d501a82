/*
 * Removes a workflow instance for good by running a stored procedure on the operations database. A
 * warning naming the instance and user is logged only when the procedure reports success. The
 * handler makes no call to the workflow runtime, so all of the removal is done by the database
 * call.
 */
using System;
using System.Data;
using RentaRel.BusinessPlatform.Workflow.Hosting;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages;
using RentaRel.Framework.Data.ADO;
using RentaRel.Framework.Data.ServiceModel;
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Workflow.Services.Operations.Handlers
{
	class DestroyWorkflowInstanceHandler : WorkflowOperationsHandlerBase<DestroyWorkflowInstanceMessage>
	{
		private const string DestroyWorkflowInstance = "DestroyWorkflowInstance";

		public DestroyWorkflowInstanceHandler(IWorkflowRuntime a_workflowRuntime, ITaskCloseService a_taskCloseService)
			: base(a_workflowRuntime, a_taskCloseService)
		{
		}

		public override void Handle(DestroyWorkflowInstanceMessage a_message, Guid a_workflowInstanceId, string a_userId)
		{
			var success = ExecuteDestroyWorkflowInstance(a_workflowInstanceId, a_userId);
			// Only a positive result counts as success; zero or a negative value ends the call
			// with no log entry.
			if (success > 0)
			{
				Logger.LogWarning(LogComponent, Resources.Lang.WorkflowServices.Proces0ZostalCalkowicieUsunietyPrzezUzytkownika1, null, a_workflowInstanceId, a_userId);
			}
		}

		private int ExecuteDestroyWorkflowInstance(Guid a_workflowInstanceId, string a_userId)
		{
			var dataContext = GetOperationsDataContext();

			var command = dataContext.GetCommand();
			command.CommandText = DestroyWorkflowInstance;
			command.CommandType = CommandType.StoredProcedure;
			// In ADO.NET a CommandTimeout of 0 means no limit, so this call blocks until the
			// procedure ends. A finite timeout would make a long destroy throw here instead of
			// returning a result.
			command.CommandTimeout = 0; //Infinity Waiting - IMPORTANT!

			var result = dataContext.ExecuteScalar<int>(command,
				new ADOParameter("@WorkflowInstanceId", a_workflowInstanceId, DbType.Guid)
				);

			return result;
		}
	}
}
