/*
 * Answers ComponentDiagnosticInfoRequestMessage arriving on the ServicesHostBroker backend with
 * this process's diagnostic data, using the same request handler as ComponentDiagnosticDevice.
 * Replies go through a connection that the device opens to ServicesHostBroker and disposes before
 * the base device.
 */
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.ServicesHost;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Diagnostics;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Handlers;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;

using ZeroMQ;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices
{
	internal sealed class ServicesHostDiagnosticDevice : SubscriberDevice
	{
		private readonly ZmqSocket _broker;

		public ServicesHostDiagnosticDevice(ZmqContext context, ServicesHostBroker broker, IDiagnosticService diagnosticService, IComponentInfoService componentInfoService)
			: base(context, "inproc://ServicesHostDiagnosticDevice")
		{
			// Created before the handler, which needs it as its reply socket.
			_broker = broker.CreateSocketConnection();
			RegisterHandlerForMessage(typeof(ComponentDiagnosticInfoRequestMessage), new ComponentDiagnosticInfoRequestMessageHandler(diagnosticService, componentInfoService, _broker));
			// Registered only for backend messages, unlike ComponentDiagnosticDevice, which
			// listens on its broker's frontend.
			broker.RegisterSocketForBackendMessages(this, new[] { typeof(ComponentDiagnosticInfoRequestMessage) });
		}

		public override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_broker.Dispose();
			}
			base.Dispose(disposing);
		}

		public override string ToString()
		{
			return "ServicesHostDiagnosticDevice";
		}
	}
}
