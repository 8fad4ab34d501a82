/*
 * Builds a diagnostic report covering every registered component plus the services host itself.
 * Handle returns at once and the work runs on a thread-pool task: a request addressed to each
 * registered component is sent in turn and its response awaited, then an unaddressed request is
 * sent and awaited for the host's own address. The collected infos are put into a
 * ComponentsDiagnosticResponseMessage on the original envelope and sent back over the same socket.
 * Responses arrive through ComponentDiagnosticInfoResponseMessageHandler and the shared
 * notification service.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using RentaRel.BusinessPlatform.Core.Infrastructure.Communication;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.Framework.Log;

using ZeroMQ;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Handlers
{
	internal class ComponentsDiagnosticRequestMessageHandler : IMessageHandler
	{
		private readonly IRegisteredComponentsService           _registeredComponentsService;
		private readonly IResponseReceivedNotificationService   _responseReceivedNotificationService;
		private readonly IComponentInfoService                  _componentInfoService;
		private readonly ZmqSocket                              _socket;

		public ComponentsDiagnosticRequestMessageHandler(
			IRegisteredComponentsService registeredComponentsService,
			IResponseReceivedNotificationService responseReceivedNotificationService,
			IComponentInfoService componentInfoService,
			ZmqSocket socket)
		{
			if (registeredComponentsService == null)
			{
				throw new ArgumentNullException("registeredComponentsService");
			}
			if (responseReceivedNotificationService == null)
			{
				throw new ArgumentNullException("responseReceivedNotificationService");
			}
			if (componentInfoService == null)
			{
				throw new ArgumentNullException("componentInfoService");
			}
			_registeredComponentsService                                    = registeredComponentsService;
			_responseReceivedNotificationService    = responseReceivedNotificationService;
			_componentInfoService                             = componentInfoService;
			_socket                                                                                 = socket;
		}

		public void Handle(Envelope envelope)
		{
			if (envelope == null)
			{
				throw new ArgumentNullException("envelope");
			}
			// Exceptions thrown inside the task do not reach Handle's caller, and a component that
			// times out is simply left out of the report.
			Task.Run(() =>
				{
					var diagnosticDatas = CollectDiagnosticData(_socket);
					FillEnvelopeWithNewData(envelope, diagnosticDatas);
					_socket.SendEnvelope(envelope);
				});
		}

		/// <summary>
		/// Components are queried before the host, so the host's entry comes last; for example,
		/// three registered components with one timing out give three entries: two components and
		/// the host.
		/// </summary>
		private IEnumerable<ComponentDiagnosticInfo> CollectDiagnosticData(ZmqSocket frontendSocket)
		{
			var diagnosticDatas = new List<ComponentDiagnosticInfo>();
			CollectDataFromConnectedComponents(frontendSocket, diagnosticDatas);
			CollectDataFromServicesHost(frontendSocket, diagnosticDatas);
			return diagnosticDatas;
		}

		private void CollectDataFromServicesHost(ZmqSocket frontendSocket, List<ComponentDiagnosticInfo> diagnosticDatas)
		{
			// This request carries no address frame; its response is awaited under this process's
			// own component address.
			frontendSocket.SendEnvelope(new Envelope(new ComponentDiagnosticInfoRequestMessage()));
			_responseReceivedNotificationService.WiatForResponse(
				_componentInfoService.ComponentInfo.Address,
				(ComponentDiagnosticInfoResponseMessage response) => { diagnosticDatas.Add(response.DiagnosticInfo); },
				() => LogDataCollectionTimeout(_componentInfoService.ComponentInfo.Address));
		}

		private void CollectDataFromConnectedComponents(ZmqSocket frontendSocket, List<ComponentDiagnosticInfo> diagnosticDatas)
		{
			foreach (var component in _registeredComponentsService.Components)
			{
				// The timeout callback captures this local to log the address.
				var componentAddress = component.Address;
				var envelope = PrepareRequestEnvelope(componentAddress);
				frontendSocket.SendEnvelope(envelope);
				// Either the response callback adds the info to the shared list or the timeout
				// callback logs a warning.
				_responseReceivedNotificationService.WiatForResponse(
					component.Address,
					(ComponentDiagnosticInfoResponseMessage response) => { diagnosticDatas.Add(response.DiagnosticInfo); },
					() => LogDataCollectionTimeout(componentAddress));
			}
		}

		private static void FillEnvelopeWithNewData(Envelope envelope, IEnumerable<ComponentDiagnosticInfo> diagnosticDatas)
		{
			envelope.Message = new ComponentsDiagnosticResponseMessage
			{
				Components = diagnosticDatas
			};
		}

		private static void LogDataCollectionTimeout(string componentAddress)
		{
			// The warning text comes from a resource format string, with the address as its
			// argument.
			Logger.LogWarning(string.Format(WorkflowServices.ComponentsDiagnosticRequestMessageHandlerHandleUplynalCzasOczekiwaniaNaDaneDiagnostyczneKomponentu0, componentAddress));
		}

		private static Envelope PrepareRequestEnvelope(string componentAddress)
		{
			var envelope = new Envelope(new ComponentDiagnosticInfoRequestMessage());
			// Adds the component's address as a frame, which the services-host request lacks.
			envelope.AddAddress(componentAddress.GetFrame());
			return envelope;
		}
	}
}
