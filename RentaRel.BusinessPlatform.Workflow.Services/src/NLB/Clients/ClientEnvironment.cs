/*
 * Collects the component broker, heartbeat device and diagnostic device into one fixed array, in
 * that order, and hands it to the DatabaseHeartbeatEnvironment base through the overridden Devices
 * property.
 */
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices;
using ZeroMQ.Devices;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients
{
    internal sealed class ClientEnvironment : DatabaseHeartbeatEnvironment
    {
        private readonly IDevice[] _devices;

        public ClientEnvironment(
            ComponentBroker broker,
            HeartBeatDevice heartBeatDevice,
            ComponentDiagnosticDevice componentDiagnosticDevice)
        {
            // The array is built once per environment, and the same instance is returned on every
            // read of Devices.
            _devices = new IDevice[]
            {
                broker,
                heartBeatDevice,
                componentDiagnosticDevice
            };
        }

        protected override IDevice[] Devices => _devices;
    }
}
