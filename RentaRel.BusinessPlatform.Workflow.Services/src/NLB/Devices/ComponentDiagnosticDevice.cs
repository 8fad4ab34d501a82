/*
 * Subscriber device on an in-process endpoint that answers ComponentDiagnosticInfoRequestMessage
 * arriving from the ComponentBroker frontend. It opens its own connection to that broker and hands
 * it to the request handler as the reply socket. It disposes that connection before disposing the
 * base device.
 */
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Diagnostics;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Handlers;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;

using ZeroMQ;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices
{
	internal class ComponentDiagnosticDevice : SubscriberDevice
	{
		private readonly ZmqSocket _broker;

		public ComponentDiagnosticDevice(ZmqContext context, ComponentBroker broker, IDiagnosticService diagnosticService, IComponentInfoService componentInfoService)
			: base(context, "inproc://ComponentDiagnosticDevice")
		{
			// This device owns the connection and releases it in Dispose; the handler below sends
			// its replies through it.
			_broker = broker.CreateSocketConnection();
			RegisterHandlerForMessage(typeof(ComponentDiagnosticInfoRequestMessage), new ComponentDiagnosticInfoRequestMessageHandler(diagnosticService, componentInfoService, _broker));
			broker.RegisterSocketForFrontendMessages(this, new[] {typeof(ComponentDiagnosticInfoRequestMessage)});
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
			return "ComponentDiagnosticDevice";
		}
	}
}
