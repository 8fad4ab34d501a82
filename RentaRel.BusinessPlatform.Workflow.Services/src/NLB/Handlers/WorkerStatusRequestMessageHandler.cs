/*
 * Answers a worker status request by reporting whether any registered component is a worker,
 * replying on the incoming envelope through the device's broker connection.
 */
using System;
using System.Linq;

using RentaRel.BusinessPlatform.Core.Infrastructure.Communication;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;

using ZeroMQ;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Handlers
{
	internal class WorkerStatusRequestMessageHandler : IMessageHandler
	{
		private readonly IRegisteredComponentsService _registeredComponentsService;
		private readonly ZmqSocket _socket;

		public WorkerStatusRequestMessageHandler(IRegisteredComponentsService registeredComponentsService, ZmqSocket socket)
		{
			if (registeredComponentsService == null)
			{
				throw new ArgumentNullException("registeredComponentsService");
			}
			if (socket == null)
			{
				throw new ArgumentNullException("socket");
			}
			_registeredComponentsService = registeredComponentsService;
			_socket = socket;
		}

		public void Handle(Envelope envelope)
		{
			if (envelope == null)
			{
				throw new ArgumentNullException("envelope");
			}
			var responseMessage = new WorkerStatusResponseMessage();
			// Any returns false for an empty list, so with no registered components IsRunning is
			// false; one worker among several components makes it true.
			responseMessage.IsRunning = _registeredComponentsService.Components.Any(component => component.IsWorker);
			// Replacing only the message keeps the envelope's addressing for the reply.
			envelope.Message = responseMessage;
			_socket.SendEnvelope(envelope);
		}
	}
}
