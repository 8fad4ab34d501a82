/*
 * Builds the NLB's ZeroMQ devices from the object builder and starts them. After the devices
 * start, a thread-pool task removes disconnected components and enqueues persisted tasks inside
 * one scoped data context.
 */
using System;
using System.Threading.Tasks;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.ServicesHost;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices.Components;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB
{
	internal sealed class NLBEnvironment : BaseNLBEnvironment
	{
		protected override ZeroMQ.Devices.IDevice[] Devices { get; }

		public NLBEnvironment()
		{
			// Each of the nine devices is resolved once, when the environment is constructed.
			Devices = new ZeroMQ.Devices.IDevice[]
			{
				ObjectBuilder.GetInstance<ServicesHostBroker>(),
				ObjectBuilder.GetInstance<ComponentsDevice>(),
				ObjectBuilder.GetInstance<PriorityQueueDevice>(),
				ObjectBuilder.GetInstance<HeartBeatComponentsDevice>(),
				ObjectBuilder.GetInstance<DiagnosticDevice>(),
				ObjectBuilder.GetInstance<ServicesHostDiagnosticDevice>(),
				ObjectBuilder.GetInstance<TaskMessageDevice>(),
				ObjectBuilder.GetInstance<TimerExpiredDevice>(),
				ObjectBuilder.GetInstance<DistributorDevice>()
			};
		}

		public override void StartDevices()
		{
			base.StartDevices();
			// The startup tasks are not awaited, so StartDevices returns as soon as the devices
			// are started, and a failure in those tasks cannot hold up startup.
			Task.Run(() => { ExecuteStartupTasks(); });
		}

		private static void ExecuteStartupTasks()
		{
			try
			{
				using (SimpleDataContextManager.ContinueScoped())
				{
					// Disconnected components are removed before persisted tasks are queued, and
					// both calls run within the same scope.
					ObjectBuilder.GetInstance<IAvailableComponentsService>().DeleteDisconnectedComponents();
					ObjectBuilder.GetInstance<PersistedTasksInitializationService>().EnqueuePersistedTasks(null);
				}
			}
			catch (Exception ex)
			{
				// Failures are logged and swallowed. The task started in StartDevices is never
				// observed, so this log is the only report of them.
				Logger.LogError(WorkflowServices.WystapilBladPodczasMonitorowaniaZadanIWorkerow, ex);
			}
		}
	}
}
