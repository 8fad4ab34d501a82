/*
 * Resumes a stopped workflow instance at a chosen state. The instance's current state data is
 * turned into input parameters for the ResumeWorkflowInstanceAt stored procedure. That procedure
 * returns a status code, and it returns the previous state and a worker stamp through output
 * parameters. Handle acts only when the status is WorkflowInstanceStopped: it logs the resume and,
 * unless the message sets a next timer, continues the instance with an automatic trigger. The
 * primary data element, user id and preview form entries go into their own parameters. They, the
 * next-timer entry and any null-valued entries are dropped before the rest is serialized into a
 * single @Data value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Hosting;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.BusinessPlatform.Workflow.Variables;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.Framework.Log;
using RentaRel.VersionServer;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Exceptions;
using RentaRel.WorkflowStateMachine.Impl;
using RentaRel.WorkflowStateMachine.Impl.Persistence;
using RentaRel.WorkflowStateMachine.Runtime;
using RentaRel.WorkflowStateMachine.Runtime.Variables;
using RentaRel.WorkflowStateMachine.Runtime.Variables.Collections;
using RentaRel.WorkflowStateMachine.Runtime.Variables.Keys;

namespace RentaRel.BusinessPlatform.Workflow.Services.Operations.Handlers
{
	class ResumeWorkflowInstanceAtHandler : WorkflowOperationsHandlerBase<ResumeWorkflowInstanceAtMessage>
	{
		/// <summary>
		/// Name of the stored procedure run by ExecuteResumeWorkflowInstanceAt.
		/// </summary>
		private const string ResumeWorkflowInstanceAt = "ResumeWorkflowInstanceAt";

		/// <summary>
		/// The base constructor checks the runtime and task close service for null, and the two
		/// extra dependencies are checked here, so a constructed handler holds four non-null
		/// services.
		/// </summary>
		public ResumeWorkflowInstanceAtHandler(IWorkflowRuntime a_workflowRuntime, ITaskCloseService a_taskCloseService, IWorkflowInstanceInformation a_instanceInformation, IStateDataSerializer a_stateDataSerializer)
			: base(a_workflowRuntime, a_taskCloseService)
		{
			if(a_instanceInformation == null)
				throw new ArgumentNullException(nameof(a_instanceInformation));
			if(a_stateDataSerializer == null)
				throw new ArgumentNullException(nameof(a_stateDataSerializer));

			InstanceInformation = a_instanceInformation;
			StateDataSerializer = a_stateDataSerializer;
		}

		protected IWorkflowInstanceInformation InstanceInformation { get; }
		protected IStateDataSerializer StateDataSerializer { get; }

		public override void Handle(ResumeWorkflowInstanceAtMessage a_message, Guid a_workflowInstanceId, string a_userId)
		{
			string state, targetState;
			// state receives the @PreviousState output and targetState receives the @WorkerStamp
			// output; each is null when the procedure leaves it as database null.
			var result = ExecuteResumeWorkflowInstanceAt(a_workflowInstanceId, a_message.TargetState, a_message.NextTimer, a_message.FormId, out state, out targetState);
			// Any other status, including a null result, ends handling without continuing; when
			// called through the base Handle(TaskMessage), the task is still closed afterwards.
			if(result == ResumeWorkflowInstanceReturnValues.WorkflowInstanceStopped)
			{
				// timerText is built from the form id, not from the timer: it is empty unless the
				// message carries a non-empty form id.
				var timerText = VersionId.IsNullOrEmpty(a_message.FormId) ? string.Empty : string.Format(WorkflowServices.NaFormularzuOId0, a_message.FormId.Id);
				var specifiedNextTimerText = a_message.NextTimer.HasValue ? string.Format(WorkflowServices.ZCzasemOczekiwaniaDo0, a_message.NextTimer.Value) : string.Empty;

				// The previous state returned by the procedure is appended as a separate formatted
				// sentence after the main resume text.
				var message = string.Format(WorkflowServices.Proces0ZostalWznowionyOdOperacji1PrzezUzytkownikaOId23, a_workflowInstanceId, a_message.TargetState, a_userId, timerText + specifiedNextTimerText) +
							  string.Format(WorkflowServices.OperacjaPrzedWznowieniem0, state);
				Logger.LogInfo(LogComponent, message, null);

				//prevent continuing this workflow instance if instance awaits a timer
				if(a_message.NextTimer.HasValue)
					return;

				// The trigger pairs the state requested by the message with the worker stamp
				// returned by the procedure, and a predicate matching InvalidTriggerException is
				// passed along with it.
				WorkflowRuntime.ContinueWorkflow(a_workflowInstanceId, new AutoTrigger(a_message.TargetState, targetState), a_userId, null, e => e is InvalidTriggerException);
			}
		}

		/// <summary>
		/// Output parameters are added to the command itself, while the input parameters come from
		/// GetParameters and are passed to ExecuteScalar; output values are read only after
		/// execution.
		/// </summary>
		private ResumeWorkflowInstanceReturnValues? ExecuteResumeWorkflowInstanceAt(Guid a_workflowInstanceId, string a_targetState, DateTime? a_nextTimer, VersionId a_formId, out string a_previousStateParameter, out string a_workerStamp)
		{
			var dataContext = GetOperationsDataContext();
			// Only the Data dictionary of this state is used, as the source of the data-derived
			// parameters and of @Data.
			var result = InstanceInformation.GetWorkflowState(a_workflowInstanceId);

			var command = dataContext.GetCommand();
			command.CommandText = ResumeWorkflowInstanceAt;
			command.CommandType = CommandType.StoredProcedure;

			var workerStampParameter = command.CreateParameter();
			workerStampParameter.ParameterName = "@WorkerStamp";
			workerStampParameter.DbType      = DbType.String;
			workerStampParameter.Direction   = ParameterDirection.Output;
			// Output string parameters need an explicit size: 255 for the Unicode stamp and 8000
			// for the ANSI previous state set how much of each value can come back.
			workerStampParameter.Size        = 255;
			command.Parameters.Add(workerStampParameter);

			var previousStateParameter = command.CreateParameter();
			previousStateParameter.ParameterName = "@PreviousState";
			previousStateParameter.DbType      = DbType.AnsiString;
			previousStateParameter.Direction   = ParameterDirection.Output;
			previousStateParameter.Size        = 8000;
			command.Parameters.Add(previousStateParameter);

			var parameters = GetParameters(a_workflowInstanceId, a_targetState, a_nextTimer, a_formId, result.Data);

			var queryResult = dataContext.ExecuteScalar(command, parameters);
			a_workerStamp = workerStampParameter.Value == DBNull.Value ? null : workerStampParameter.Value?.ToString();
			a_previousStateParameter = previousStateParameter.Value == DBNull.Value ? null : previousStateParameter.Value?.ToString();

			// A database null maps to null, and a null reference also ends up null through the
			// nullable casts; a boxed value that is not an int makes the cast throw.
			if(queryResult != DBNull.Value)
				return (ResumeWorkflowInstanceReturnValues?)(int?)queryResult; // Mono unboxes an int to a nullable enum only through the int

			return null;
		}

		/// <summary>
		/// This is an iterator, so its body, including serialization and the table-name lookup,
		/// runs only when the sequence is enumerated. Every path yields the same nine parameters in
		/// the same order, with DBNull standing for each absent value.
		/// </summary>
		private IEnumerable<ADOParameter> GetParameters(Guid a_workflowInstanceId, string a_targetState, DateTime? a_nextTimer, VersionId a_formId, IReadOnlyDictionary<FullKey, object> a_data)
		{
			yield return new ADOParameter("@WorkflowInstanceId", a_workflowInstanceId, DbType.Guid);
			yield return new ADOParameter("@State", a_targetState, DbType.AnsiString);
			yield return new ADOParameter("@NextTimer", a_nextTimer.HasValue ? (object) a_nextTimer.Value : DBNull.Value, DbType.DateTime2);

			object value;
			// The entry counts only if it is a DataElementInfo; a missing key or a value of
			// another type yields null and takes the DBNull branch.
			var primaryDataElement = a_data.TryGetValue(WorkflowAccessExtensions.Keys.PrimaryDataElement, out value) ? value as DataElementInfo : null;
			if(primaryDataElement != null)
			{
				yield return new ADOParameter("@PrimaryDataElementId", primaryDataElement.Id, DbType.Int32);
				// The table name is resolved through the default DataContext.Current(), not
				// through the WORKFLOW_TASKS context that runs the command.
				yield return new ADOParameter("@PrimaryDataElementTable", DataContext.Current().GetTableName(primaryDataElement.VersionId), DbType.AnsiString);
				yield return new ADOParameter("@PrimaryDataElementVersionId", primaryDataElement.VersionId, DbType.Guid);
			}
			else
			{
				yield return new ADOParameter("@PrimaryDataElementId", DBNull.Value, DbType.Int32);
				yield return new ADOParameter("@PrimaryDataElementTable", DBNull.Value, DbType.AnsiString);
				yield return new ADOParameter("@PrimaryDataElementVersionId", DBNull.Value, DbType.Guid);
			}

			// A missing key sends DBNull, but a key stored with a null value becomes an empty
			// string, because Convert.ToString returns string.Empty for a null object.
			var userId = a_data.TryGetValue(WorkflowAccessExtensions.Keys.UserId, out value) ? Convert.ToString(value) : null;
			yield return new ADOParameter("@UserId", (object) userId ?? DBNull.Value, DbType.AnsiString);

			// A non-empty form id from the message wins; otherwise the CurrentPreviewForm entry is
			// used if it is a VersionId. For example, an empty message form id and no preview
			// entry leave formId null, so @FormId is sent as DBNull.
			var formId = !VersionId.IsNullOrEmpty(a_formId)
							 ? a_formId
							 : (a_data.TryGetValue(WorkflowAccessExtensions.Keys.CurrentPreviewForm, out value) ? value as VersionId : null);
			yield return new ADOParameter("@FormId", VersionId.IsNullOrEmpty(formId) ? DBNull.Value : (object) formId.Id, DbType.Guid);

			// Values already sent as their own parameters, the next-timer entry and null values
			// are removed first, so @Data carries only the remaining entries.
			var processedData = ExcludeNotSerializedData(a_data);
			var regularData = StateDataSerializer.Serialize(processedData);
			yield return new ADOParameter("@Data", (object) regularData ?? DBNull.Value, DbType.String);
		}

		/// <summary>
		/// Works on a copy, so the caller's state data is not changed.
		/// </summary>
		private IDictionary<string, object> ExcludeNotSerializedData(IReadOnlyDictionary<FullKey, object> a_data)
		{
			// Union drops duplicates, so a listed key that also holds null appears once; Remove on
			// a key absent from the copy just returns false.
			var keysToRemove = a_data.Where(kv => kv.Value == null).Select(kv => kv.Key).Union(NotSerializedData).ToList();
			
			var result = a_data.ToDictionary(i => i.Key, i => i.Value);
			foreach(var keyToRemove in keysToRemove)
			{
				result.Remove(keyToRemove);
			}
			// Keys are converted from FullKey to strings only after removal, because the exclusion
			// list is expressed as FullKey values.
			return (Dictionary<string, object>) result.ToStringKeyDictionary();
		}

		private IEnumerable<FullKey> NotSerializedData
		{
			get
			{
				yield return WorkflowAccessExtensions.Keys.PrimaryDataElement;
				yield return WorkflowAccessExtensions.Keys.UserId;
				yield return WorkflowAccessExtensions.Keys.CurrentPreviewForm;
				yield return WorkflowAccessExtensions.Keys.NextTimer;
			}
		}
	}
}
