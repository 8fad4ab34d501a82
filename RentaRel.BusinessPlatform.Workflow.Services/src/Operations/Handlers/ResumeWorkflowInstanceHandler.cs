/*
 * Resumes a workflow instance through the ResumeWorkflowInstance stored procedure. The procedure
 * takes only the instance id and returns a status code, with the current state and a worker stamp
 * as output parameters. Handle acts on two statuses. Success starts the instance again with a
 * StartTrigger. WorkflowInstanceStopped continues it with an automatic trigger built from the
 * returned state and stamp. Other statuses and a null result do nothing.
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
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Exceptions;
using RentaRel.WorkflowStateMachine.Runtime;


namespace RentaRel.BusinessPlatform.Workflow.Services.Operations.Handlers
{
	internal class ResumeWorkflowInstanceHandler : WorkflowOperationsHandlerBase<ResumeWorkflowInstanceMessage>
	{
		/// <summary>
		/// Name of the stored procedure run by ExecuteResumeWorkflowInstance.
		/// </summary>
		private const string ResumeWorkflowInstance = "ResumeWorkflowInstance";

		public ResumeWorkflowInstanceHandler(IWorkflowRuntime a_workflowRuntime, ITaskCloseService a_taskCloseService)
			: base(a_workflowRuntime, a_taskCloseService)
		{}

		public override void Handle(ResumeWorkflowInstanceMessage a_message, Guid a_workflowInstanceId, string a_userId)
		{
			// targetState receives the @WorkerStamp output, not a state name; both out values are
			// null when the procedure leaves them as database null.
			var result = ExecuteResumeWorkflowInstance(a_workflowInstanceId, a_userId, out var state, out var targetState);
			if(result == ResumeWorkflowInstanceReturnValues.Success)
			{
				Logger.LogInfo(LogComponent, WorkflowServices.Proces0ZostalWznowionyOdPoczatkuPrzezUzytkownikaOId1, null, a_workflowInstanceId, a_userId);
				WorkflowRuntime.ContinueWorkflow(a_workflowInstanceId, new StartTrigger(), a_userId, null);
			}
			else if(result == ResumeWorkflowInstanceReturnValues.WorkflowInstanceStopped)
			{
				// ResumeWorkflowInstanceAtHandler passes form and timer text as the last argument
				// of this same resource; here that argument is null.
				Logger.LogInfo(LogComponent, WorkflowServices.Proces0ZostalWznowionyOdOperacji1PrzezUzytkownikaOId23, null, a_workflowInstanceId, state, a_userId, null);
				// Unlike ResumeWorkflowInstanceAtHandler, the trigger's first argument is the
				// state the procedure returned, not a state chosen by the message.
				WorkflowRuntime.ContinueWorkflow(a_workflowInstanceId, new AutoTrigger(state, targetState), a_userId, null, e => e is InvalidTriggerException);
			}
		}

		private ResumeWorkflowInstanceReturnValues? ExecuteResumeWorkflowInstance(Guid a_workflowInstanceId, string a_userId, out string a_state, out string a_workerStamp)
		{
			var dataContext = GetOperationsDataContext();

			var command = dataContext.GetCommand();
			command.CommandText = ResumeWorkflowInstance;
			command.CommandType = CommandType.StoredProcedure;

			var stateParameter = command.CreateParameter();
			stateParameter.ParameterName = "@State";
			stateParameter.DbType = DbType.AnsiString;
			stateParameter.Direction =
				ParameterDirection.Output;
			// Output string parameters need a size: 8000 for the ANSI state and 255 for the
			// Unicode stamp set how much of each value can come back.
			stateParameter.Size = 8000;
			command.Parameters.Add(stateParameter);

			var workerStampParameter = command.CreateParameter();
			workerStampParameter.ParameterName = "@WorkerStamp";
			workerStampParameter.DbType = DbType.String;
			workerStampParameter.Direction = ParameterDirection.Output;
			workerStampParameter.Size = 255;
			command.Parameters.Add(workerStampParameter);

			var queryResult = dataContext.ExecuteScalar(command, new ADOParameter("@WorkflowInstanceId", a_workflowInstanceId, DbType.Guid));
			a_state = stateParameter.Value == DBNull.Value ? null : stateParameter.Value?.ToString();
			a_workerStamp = workerStampParameter.Value == DBNull.Value ? null : workerStampParameter.Value?.ToString();

			// A database null maps to null, which Handle treats like any status it does not act
			// on.
			if(queryResult != DBNull.Value)
				return (ResumeWorkflowInstanceReturnValues?)(int?)queryResult; // Mono unboxes an int to a nullable enum only through the int

			return null;
		}
	}
}
