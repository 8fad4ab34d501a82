/*
 * Describes this process to the component infrastructure: it is named with the state machine's
 * worker signature and typed as Devices.
 */
using RentaRel.BusinessPlatform.Common.Logging;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.WorkflowStateMachine.Impl;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients
{
    internal sealed class ClientInfoService : IComponentInfoService
    {
        public ComponentInfo ComponentInfo { get; }

        public ClientInfoService()
        {
            ComponentInfo = new ComponentInfo
            {
                Name = WorkflowStateMachine.Impl.StateMachine.WorkerSignature,
                ComponentType = ComponentType.Devices
            };

            // Constructing the service also sets the logging context's component name, so log
            // output picks up this name from that point on.
            ComponentLoggingContext.ComponentName = ComponentInfo.Name;
        }
    }
}
