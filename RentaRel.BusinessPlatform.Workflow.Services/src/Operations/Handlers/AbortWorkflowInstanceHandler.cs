/*
 * Aborts one workflow instance when an abort message is handled. A stored procedure runs on the
 * operations database for the instance, and its scalar result picks the next step. One result code
 * only logs a warning with the instance and user. Another code also tells the workflow runtime to
 * abort the instance before logging. Any other value, including a database null, ends the call
 * with nothing done.
 */
using System;
using System.Data;
using RentaRel.BusinessPlatform.Workflow.Hosting;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages;
using RentaRel.Framework.Data.ADO;
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Workflow.Services.Operations.Handlers
{
	class AbortWorkflowInstanceHandler : WorkflowOperationsHandlerBase<AbortWorkflowInstanceMessage>
	{
		private const string AbortWorkflowInstance = "AbortWorkflowInstance";

		public AbortWorkflowInstanceHandler(IWorkflowRuntime a_workflowRuntime, ITaskCloseService a_taskCloseService)
			: base(a_workflowRuntime, a_taskCloseService)
		{
		}

		public override void Handle(AbortWorkflowInstanceMessage a_message, Guid a_workflowInstanceId, string a_userId)
		{
			var result = ExecuteAbortWorkflowInstance(a_workflowInstanceId, a_userId);

			// Only the two codes below are acted on, and there is no default branch, so an
			// unmatched or null result is dropped silently.
			switch (result)
			{
				case 0x200:
					{
						Logger.LogWarning(LogComponent, Resources.Lang.WorkflowServices.WykonanieProcesuOId0ZostaloPrzerwanePrzezUzytkownikaOId1, null, a_workflowInstanceId, a_userId);
					}

					break;

				case 0x20:
					{
						// The runtime abort happens only after the stored procedure has run and
						// returned this code, so the database step always comes first.
						WorkflowRuntime.AbortWorkflow(a_workflowInstanceId);

						Logger.LogWarning(LogComponent, Resources.Lang.WorkflowServices.ZadanieUzytkownika0PowodujaceTrwalePrzerwanieWykonywanieProcesu1ZostaloPrzyjete, null, a_userId, a_workflowInstanceId);
					}

					break;
			}
		}

		private int? ExecuteAbortWorkflowInstance(Guid a_workflowInstanceId, string a_userId)
		{
			var dataContext = GetOperationsDataContext();

			var command = dataContext.GetCommand();
			command.CommandText = AbortWorkflowInstance;
			command.CommandType = CommandType.StoredProcedure;

			var result = dataContext.ExecuteScalar(command,
				new ADOParameter("@WorkflowInstanceId", a_workflowInstanceId, DbType.Guid)
				);

			// DBNull becomes null so that the switch matches no case. Any other result is unboxed
			// straight to int, so the procedure must return an int column or the cast throws.
			return result == DBNull.Value ? (int?)null : (int?)result;
		}
	}
}
