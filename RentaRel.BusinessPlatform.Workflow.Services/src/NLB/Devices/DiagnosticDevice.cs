/*
 * Subscriber device on the ServicesHostBroker that keeps the registered-components service up to
 * date and answers worker status queries. Registration, unregistration and disconnect messages
 * update that service. A status request is answered over the device's own broker connection.
 * Diagnostic info responses, which may arrive from either the frontend or the backend, are passed
 * to the response notification service.
 */
using RentaRel.BusinessPlatform.Core.Infrastructure.Communication.Handlers;
using RentaRel.BusinessPlatform.Core.Infrastructure.Communication.Messages;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.ServicesHost;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Handlers;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services;

using ZeroMQ;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices
{
	internal sealed class DiagnosticDevice : SubscriberDevice
	{
		private readonly ZmqSocket _broker;

		public DiagnosticDevice(ZmqContext context, ServicesHostBroker broker, IRegisteredComponentsService registeredComponentsService, IResponseReceivedNotificationService responseReceivedNotificationService, IComponentInfoService componentInfoService)
			: base(context, "inproc://DiagnosticDevice")
		{
			_broker = broker.CreateSocketConnection();
			RegisterHandlerForMessage(typeof(RegisterComponentMessage), new RegisterComponentMessageHandler(registeredComponentsService));
			RegisterHandlerForMessage(typeof(ComponentDisconnectedMessage), new ComponentDisconnectedMessageHandler(registeredComponentsService));
			RegisterHandlerForMessage(typeof(UnregisterComponentMessage), new UnregisterComponentMessageHandler(registeredComponentsService));
			// This is the only handler given the broker connection; the others receive no socket.
			RegisterHandlerForMessage(typeof(WorkerStatusRequestMessage), new WorkerStatusRequestMessageHandler(registeredComponentsService, _broker));
			RegisterHandlerForMessage(typeof(ComponentDiagnosticInfoResponseMessage), new ComponentDiagnosticInfoResponseMessageHandler(responseReceivedNotificationService));
			// The frontend registration omits ComponentDisconnectedMessage, and the backend one
			// omits the registration and status messages; ComponentDiagnosticInfoResponseMessage
			// is listed on both sides.
			broker.RegisterSocketForFrontendMessages(this, new[] { typeof(RegisterComponentMessage), typeof(UnregisterComponentMessage), typeof(WorkerStatusRequestMessage), typeof(ComponentDiagnosticInfoResponseMessage) });
			broker.RegisterSocketForBackendMessages(this, new[] { typeof(ComponentDisconnectedMessage), typeof(ComponentDiagnosticInfoResponseMessage) });
		}

		public override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Disposes the connection opened in the constructor; base disposal follows.
				_broker.Dispose();
			}
			base.Dispose(disposing);
		}

		public override string ToString()
		{
			return "DiagnosticDevice";
		}
	}
}
