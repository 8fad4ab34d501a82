/*
 * Stops a workflow instance by running the StopWorkflowInstance stored procedure with the instance
 * id and turning the scalar it returns into a nullable StopWorkflowInstanceReturnValues. Handle
 * then logs a warning naming the instance and the user for the two statuses it recognizes.
 */
using System;
using System.Data;
using RentaRel.BusinessPlatform.Workflow.Hosting;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.Framework.Data.ADO;
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Workflow.Services.Operations.Handlers
{
	/// <summary>
	/// Only logs what the procedure reports; the stop itself is done entirely in the database.
	/// </summary>
	internal class StopWorkflowInstanceHandler : WorkflowOperationsHandlerBase<StopWorkflowInstanceMessage>
	{
		private const string StopWorkflowInstance = "StopWorkflowInstance";

		public StopWorkflowInstanceHandler(IWorkflowRuntime a_workflowRuntime, ITaskCloseService a_taskCloseService)
			: base(a_workflowRuntime, a_taskCloseService)
		{}

		public override void Handle(StopWorkflowInstanceMessage a_message, Guid a_workflowInstanceId, string a_userId)
		{
			var result = ExecuteStopWorkflowInstance(a_workflowInstanceId, a_userId);
			// Success and StopRequestReceived each log their own warning text. A null status or
			// any other value ends the call with no log and no error.
			if(result == StopWorkflowInstanceReturnValues.Success)
				Logger.LogWarning(LogComponent, WorkflowServices.WykonanieProcesuOId0ZostaloZatrzymanePrzezUzytkownikaOId1, null, a_workflowInstanceId, a_userId);
			else if(result == StopWorkflowInstanceReturnValues.StopRequestReceived)
				Logger.LogWarning(LogComponent, WorkflowServices.ZadanieUzytkownika0PowodujaceTrwaleZatrzymanieProcesu1NaNajblizszymStanieZostaloPrzyjete, null, a_userId, a_workflowInstanceId);
		}

		private StopWorkflowInstanceReturnValues? ExecuteStopWorkflowInstance(Guid a_workflowInstanceId, string a_userId)
		{
			var dataContext = GetOperationsDataContext();

			var command = dataContext.GetCommand();
			command.CommandText = StopWorkflowInstance;
			// The command has no output parameters, unlike the resume handlers, so the scalar
			// status is the only thing read back.
			command.CommandType = CommandType.StoredProcedure;

			var queryResult = dataContext.ExecuteScalar(command, new ADOParameter("@WorkflowInstanceId", a_workflowInstanceId, DbType.Guid));
			// A DBNull scalar means the procedure returned no status. Returning null makes both
			// checks in Handle fail, so nothing is logged.
			if(queryResult != DBNull.Value)
				return (StopWorkflowInstanceReturnValues?)(int?)queryResult; // Mono unboxes an int to a nullable enum only through the int

			return null;
		}
	}
}
