/*
 * Tracks in-flight tasks in a thread-safe collection and reports how many more may be taken on,
 * bounded by MaxLoadedWorkflows.
 */
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks
{
	internal class TaskCollectionService : ITaskCollectionService
	{
		private readonly int m_maxConcurrentTasks;
		private readonly ICollection<TaskMessage> _tasks = new SynchronizedCollection<TaskMessage>();

		public TaskCollectionService(IWorkflowRuntimeConfiguration a_workflowConfiguration)
		{
			m_maxConcurrentTasks = a_workflowConfiguration.MaxLoadedWorkflows;
		}

		public int GetAvailableSlots()
		{
			var availableSlots = m_maxConcurrentTasks - _tasks.Count;
			// EnqueueTasks never checks the limit, so the count can exceed it: a limit of 10 with
			// 12 tasks gives -2, which is clamped to 0.
			return availableSlots > 0 ? availableSlots : 0;
		}

		public void EnqueueTasks(IEnumerable<TaskMessage> a_tasks)
		{
			foreach (var task in a_tasks)
			{
				_tasks.Add(task);
			}
		}

		public void RemoveTask(TaskMessage a_task)
		{
			_tasks.Remove(a_task);
		}
	}
}
