/*
 * Describes this worker to infrastructure consumers through one ComponentInfo, built in the
 * constructor from the state machine's worker signature, the Worker component type and the
 * runtime's Id.
 */
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Configuration;
using RentaRel.BusinessPlatform.Workflow.Hosting;
using RentaRel.BusinessPlatform.Core.Infrastructure;
using RentaRel.BusinessPlatform.Common.Logging;
using RentaRel.WorkflowStateMachine.Impl;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
	/// <summary>
	/// Implementacja <see cref="IComponentInfoService"/> dla SC_Worker.
	/// </summary>
	internal sealed class WorkerInfoService : IComponentInfoService
	{
		#region Constructors

		/// <summary>
		/// Konstruktor.
		/// </summary>
		public WorkerInfoService(IWorkflowRuntime workflowRuntime, IWorkerConfiguration workerConfiguration)
		{
			ComponentInfo = new ComponentInfo()
			{
				Name = WorkflowStateMachine.Impl.StateMachine.WorkerSignature,
				ComponentType = ComponentType.Worker,
				OwnerId = workflowRuntime.Id
			};
			// Construction also sets ComponentLoggingContext.ComponentName to the same worker
			// signature.
			ComponentLoggingContext.ComponentName = ComponentInfo.Name;
		}

		#endregion


		#region IComponentInfoService Members

		public ComponentInfo ComponentInfo { get; }

		#endregion
	}
}
