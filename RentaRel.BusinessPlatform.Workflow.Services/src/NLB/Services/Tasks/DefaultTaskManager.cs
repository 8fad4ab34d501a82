/*
 * Persists task state through ITaskPersister: a failed save becomes a SaveTaskException, and
 * cancel and close both end in a status update.
 */
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Exceptions;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks
{
	internal class DefaultTaskManager : ITaskManager
	{
		private readonly ITaskPersister m_taskPersister;

		public DefaultTaskManager(ITaskPersister a_taskPersister)
		{
			m_taskPersister = a_taskPersister;
		}

		public void SaveTask(TaskMessage a_task)
		{
			// A false result is raised as an exception that carries the task and the worker task
			// id the persister returned, with a message formatted from the workflow instance id.
			if (!m_taskPersister.SaveTask(a_task, out var workerTaskId))
				throw new SaveTaskException(string.Format(WorkflowServices.TaskMessageServiceSendMessageIstniejeJuzZadanieDlaProcesu0, a_task.WorkflowInstanceId), a_task, workerTaskId);
		}

		public void CancelTask(TaskMessage a_task)
		{
			// Cancel always stores Error, overwriting whatever status the task held.
			a_task.TaskStatus = TaskStatus.Error;
			m_taskPersister.UpdateStatus(a_task);
		}

		public void CloseTask(TaskMessage a_task)
		{
			// Stores the status already set on the task, so callers must assign it first, as
			// TaskCloseService does.
			m_taskPersister.UpdateStatus(a_task);
		}
	}
}
