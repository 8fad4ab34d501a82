/*
 * Runs workflow callbacks on the default thread pool but caps how many run at once at the
 * configured MaxWorkflows, because every callback is queued through the concurrent side of a
 * ConcurrentExclusiveSchedulerPair.
 */
using System;
using System.Threading.Tasks;
using RentaRel.BusinessPlatform.Workflow.Hosting;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;

namespace RentaRel.BusinessPlatform.Workflow.Services.Runtime
{
	internal sealed class SmartWorkflowSchedulerService : WorkflowRuntimeService, IWorkflowScheduler
	{
		private TaskFactory m_tasksFactory;

		public SmartWorkflowSchedulerService(IWorkflowRuntimeConfiguration a_configuration)
		{
			if (a_configuration == null)
			{
				throw new ArgumentNullException(nameof(a_configuration));
			}
			// The pair's concurrent scheduler runs at most MaxWorkflows tasks at a time, and
			// further tasks wait in its queue until one of them finishes.
			ConcurrentExclusiveSchedulerPair workflowsScheduler = new ConcurrentExclusiveSchedulerPair(TaskScheduler.Default, a_configuration.MaxWorkflows);
			m_tasksFactory = new TaskFactory(workflowsScheduler.ConcurrentScheduler);
		}

		#region IWorkflowScheduler Members

		public void Schedule(Action a_callback, Guid a_workflowInstanceId)
		{
			if (a_callback == null)
			{
				throw new ArgumentNullException(nameof(a_callback));
			}

			if (a_workflowInstanceId == Guid.Empty)
			{
				throw new ArgumentException(nameof(a_workflowInstanceId));
			}
			m_tasksFactory.StartNew(a_callback);
		}

		#endregion
	}
}
