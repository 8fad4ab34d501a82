/*
 * Finishes a task in a fixed order: set the final status, persist it through
 * ITaskManager.CloseTask, then run the matching report. The three public methods differ only in
 * status and report callback. All of them go through CloseTaskCore, which logs and swallows any
 * failure and releases the task from the collection service in every case.
 */
using System;
using RentaRel.BusinessPlatform.Common.Logging;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.WorkerDevices;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks
{
	internal sealed class TaskCloseService : ITaskCloseService
	{
		private readonly ITaskMessageReportService m_taskMessageReportService;
		private readonly ITaskCollectionService m_taskCollectionService;
		private readonly ITaskManager m_taskManager;

		public TaskCloseService(ITaskMessageReportService a_taskMessageReportService, ITaskCollectionService a_colectionService, ITaskManager a_taskManager)
		{
			m_taskMessageReportService = a_taskMessageReportService;
			m_taskCollectionService = a_colectionService;
			m_taskManager = a_taskManager;
		}

		public void CloseCompletedTask(TaskMessage a_task)
		{
			CloseTaskCore(a_task, TaskStatus.Completed,
				() => { m_taskMessageReportService.ReportTaskCompleted(a_task); });
		}

		public void CloseErrorTask(TaskMessage a_task, Exception a_exception)
		{
			CloseTaskCore(a_task, TaskStatus.Error,
				() => { m_taskMessageReportService.ReportTaskError(a_task, a_exception); });
		}

		public void CloseErrorTask(TaskMessage a_task, string a_errorMessage)
		{
			CloseTaskCore(a_task, TaskStatus.Error,
				() => { m_taskMessageReportService.ReportTaskError(a_task, a_errorMessage); });
		}

		private void CloseTaskCore(TaskMessage a_task, TaskStatus a_status, Action a_reportAction)
		{
			try
			{
				// The status goes on the task before CloseTask, because
				// DefaultTaskManager.CloseTask only persists the status it is handed.
				a_task.TaskStatus = a_status;
				m_taskManager.CloseTask(a_task);

				// The report runs only when persisting succeeded; if CloseTask throws, no report
				// is sent.
				a_reportAction();
			}
			catch (Exception ex)
			{
				Logger.LogError(
					WorkflowServices.TaskCloseServiceCloseTaskCoreBladPodczasZamykaniaZadania0DlaProcesu1,
					ex, a_task.Id, a_task.WorkflowInstanceId);
			}
			finally
			{
				// Runs even after a failed persist or report, so a failed close still frees the
				// slot counted by GetAvailableSlots.
				m_taskCollectionService.RemoveTask(a_task);
			}
		}
	}
}
