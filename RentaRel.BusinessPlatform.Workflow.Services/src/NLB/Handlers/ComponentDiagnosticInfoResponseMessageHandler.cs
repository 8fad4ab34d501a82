/*
 * Forwards each diagnostic info response to the response notification service, where
 * ComponentsDiagnosticRequestMessageHandler waits for it through WiatForResponse.
 */
using System;

using RentaRel.BusinessPlatform.Core.Infrastructure.Communication;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Handlers
{
	public class ComponentDiagnosticInfoResponseMessageHandler : IMessageHandler
	{
		private readonly IResponseReceivedNotificationService _responseReceivedNotificationService;

		public ComponentDiagnosticInfoResponseMessageHandler(IResponseReceivedNotificationService responseReceivedNotificationService)
		{
			if (responseReceivedNotificationService == null)
			{
				throw new ArgumentNullException("responseReceivedNotificationService");
			}
			_responseReceivedNotificationService = responseReceivedNotificationService;
		}

		public void Handle(Envelope envelope)
		{
			if (envelope == null)
			{
				throw new ArgumentNullException("envelope");
			}
			// Direct cast: an envelope carrying any other message type throws
			// InvalidCastException, so this handler must only be registered for
			// ComponentDiagnosticInfoResponseMessage.
			var responseMessage = (ComponentDiagnosticInfoResponseMessage) envelope.Message;
			_responseReceivedNotificationService.NotifyResponseReceived(responseMessage);
		}
	}
}
