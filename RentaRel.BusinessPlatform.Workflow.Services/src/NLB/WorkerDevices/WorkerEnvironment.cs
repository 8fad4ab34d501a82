/*
 * Groups the broker, heartbeat, worker and component diagnostic devices for a worker host. It
 * exposes them through the Devices override of DatabaseHeartbeatEnvironment, in the order listed
 * in the constructor.
 */
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.WorkerDevices
{
    internal sealed class WorkerEnvironment : DatabaseHeartbeatEnvironment
    {
        private readonly ZeroMQ.Devices.IDevice[] _devices;

        protected override ZeroMQ.Devices.IDevice[] Devices => _devices;

        public WorkerEnvironment(
            ComponentBroker broker,
            HeartBeatDevice heartBeatDevice,
            WorkerDevice workerDevice,
            ComponentDiagnosticDevice componentDiagnosticDevice)
        {
            _devices = new ZeroMQ.Devices.IDevice[] { broker, heartBeatDevice, workerDevice, componentDiagnosticDevice };
        }
    }
}
