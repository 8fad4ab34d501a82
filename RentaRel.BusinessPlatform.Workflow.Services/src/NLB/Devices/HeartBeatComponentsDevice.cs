/*
 * Tracks the liveness of NLB components over ZeroMQ, using message types that the services-host
 * broker forwards to this device. Task, status and heartbeat-response traffic only refreshes the
 * sender's timer in the heartbeat service. Register and unregister messages add or remove
 * components in that service. A component's heartbeat request is answered only when the service
 * accepts its address. When a poll times out, the service receives two callbacks that either send
 * a component a heartbeat request or announce it as disconnected. All outgoing envelopes go
 * through the one broker socket created in the constructor, which this device disposes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RentaRel.BusinessPlatform.Core.Infrastructure.Communication;
using RentaRel.BusinessPlatform.Core.Infrastructure.Communication.Messages;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.ServicesHost;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.Framework.Log;
using ZeroMQ;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices
{
	internal sealed class HeartBeatComponentsDevice : SubscriberDevice
	{
		private readonly IHeartBeatService _heartBeatService;

		/// <summary>
		/// Socket connected to the services-host broker. This device owns it and shares it with the
		/// heartbeat-request and register handlers, and every envelope this file sends goes out
		/// through it.
		/// </summary>
		private ZmqSocket Broker { get; set; }

		public HeartBeatComponentsDevice(
			ZmqContext context,
			ServicesHostBroker broker,
			IHeartBeatService heartBeatService)
		: base(context, "inproc://HeartBeatComponentsDevice")
		{
			_heartBeatService = heartBeatService;
			Broker = broker.CreateSocketConnection();

			// One shared handler instance serves the eight message types whose only effect is to
			// mark the sender as alive.
			var heartBeatMessageHandler = new HeartBeatMessageHandler(heartBeatService);
			RegisterHandlerForMessage(typeof(TaskMessage), heartBeatMessageHandler);
			RegisterHandlerForMessage(typeof(TaskRequestMessage), heartBeatMessageHandler);
			RegisterHandlerForMessage(typeof(HbResponseMessage), heartBeatMessageHandler);
			RegisterHandlerForMessage(typeof(TaskDoneMessage), heartBeatMessageHandler);
			RegisterHandlerForMessage(typeof(InvalidTaskMessage), heartBeatMessageHandler);
			RegisterHandlerForMessage(typeof(ActivityTimeoutRegisteredMessage), heartBeatMessageHandler);
			RegisterHandlerForMessage(typeof(ActivityTimeoutUnregisteredMessage), heartBeatMessageHandler);
			RegisterHandlerForMessage(typeof(WorkerStatusRequestMessage), heartBeatMessageHandler);
			// These two handlers receive the broker socket because they reply to the sender. The
			// unregister handler sends nothing, so it gets only the service.
			RegisterHandlerForMessage(typeof(HbRequestMessage), new HeartBeatRequestMessageHandler(heartBeatService, Broker));
			RegisterHandlerForMessage(typeof(RegisterComponentMessage), new RegisterComponentMessageHandler(_heartBeatService, Broker));
			RegisterHandlerForMessage(typeof(UnregisterComponentMessage), new UnregisterComponentMessageHandler(_heartBeatService));

			// Subscribes this device with the broker for these message types, so the broker
			// forwards them to the handlers registered above.
			broker.RegisterSocketForFrontendMessages(this, new List<Type>()
			{
				typeof(TaskMessage),
				typeof(TaskRequestMessage),
				typeof(HbResponseMessage),
				typeof(TaskDoneMessage),
				typeof(InvalidTaskMessage),
				typeof(WorkerStatusRequestMessage),
				typeof(HbRequestMessage),
				typeof(RegisterComponentMessage),
				typeof(UnregisterComponentMessage)
			});
		}

		public override void Dispose(bool disposing)
		{
			// The socket is released only on an explicit dispose, before the base device shuts
			// down.
			if (disposing)
			{
				Broker.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Runs when a poll waits without receiving a message. The two callbacks below are handed
		/// to the heartbeat service. Exceptions are caught and logged here instead of escaping the
		/// poll callback; the last argument is true once the device is no longer running.
		/// </summary>
		protected override void OnPollTimeout()
		{
			try
			{
				_heartBeatService.SendHeartbeat(SendHeartBeat, SendHeartBeatTimeout);
			}
			catch (Exception ex)
			{
				LoggerHelper.LogMessageHandlerException(this, ex, !IsRunning);
			}
		}

		/// <summary>
		/// Puts the component's stored address frame on the request so the broker can route it to
		/// that component.
		/// </summary>
		private void SendHeartBeat(ComponentInfo componentInfo)
		{
			var envelope = new Envelope(new HbRequestMessage());
			envelope.AddAddress(componentInfo.Address.GetFrame());
			Broker.SendEnvelope(envelope);
		}

		/// <summary>
		/// Logs the lost connection with the component's name, type and address, then sends a
		/// ComponentDisconnectedMessage carrying its info; unlike SendHeartBeat, no address frame
		/// is added.
		/// </summary>
		private void SendHeartBeatTimeout(ComponentInfo componentInfo)
		{
			var envelope = new Envelope(new ComponentDisconnectedMessage { ComponentInfo = componentInfo });
			Logger.LogError("NLB", WorkflowServices.HeartBeatComponentsDeviceSendHeartBeatTimeoutBrakPolaczeniaZKomponentem012, null, componentInfo.Name, componentInfo.ComponentType, componentInfo.Address);
			Broker.SendEnvelope(envelope);
		}

		public override string ToString()
		{
			return nameof(HeartBeatComponentsDevice);
		}

		/// <summary>
		/// Handler for ordinary component traffic. The first address frame identifies the sender,
		/// and receiving any such message counts as a sign of life.
		/// </summary>
		private class HeartBeatMessageHandler : IMessageHandler
		{
			private readonly IHeartBeatService _heartBeatService;

			public HeartBeatMessageHandler(IHeartBeatService heartBeatService)
			{
				_heartBeatService = heartBeatService;
			}

			public void Handle(Envelope envelope)
			{
				var address = envelope.FirstAddress.GetString();
				_heartBeatService.UpdateComponentTimer(address);
			}
		}

		/// <summary>
		/// Answers a heartbeat request by reusing the incoming envelope, so the reply keeps the
		/// request's address frames. When UpdateComponentTimer returns false, nothing is sent.
		/// </summary>
		private class HeartBeatRequestMessageHandler : IMessageHandler
		{
			private readonly IHeartBeatService _heartBeatService;
			private readonly ZmqSocket _broker;

			public HeartBeatRequestMessageHandler(IHeartBeatService heartBeatService, ZmqSocket broker)
			{
				_heartBeatService = heartBeatService;
				_broker = broker;
			}

			public void Handle(Envelope envelope)
			{
				var address = envelope.FirstAddress.GetString();
				if (_heartBeatService.UpdateComponentTimer(address))
				{
					envelope.Message = new HbResponseMessage();
					_broker.SendEnvelope(envelope);
				}
			}
		}

		private class UnregisterComponentMessageHandler : IMessageHandler
		{
			private readonly IHeartBeatService _heartBeatService;

			public UnregisterComponentMessageHandler(IHeartBeatService heartBeatService)
			{
				_heartBeatService = heartBeatService;
			}

			public void Handle(Envelope envelope)
			{
				// The cast relies on this handler being registered only for
				// UnregisterComponentMessage; any other message type would throw
				// InvalidCastException.
				var unregisterComponentMessage = (UnregisterComponentMessage)envelope.Message;
				// Logs the component's name, type and sender address, then removes it from the
				// heartbeat service; no reply goes back.
				Logger.LogInfo("NLB", WorkflowServices.HeartBeatComponentsDeviceHandleUnregisterComponentMessageOdrejestrowanoKomponent012, null, unregisterComponentMessage.ComponentInfo.Name, unregisterComponentMessage.ComponentInfo.ComponentType, envelope.FirstAddress.GetString());
				_heartBeatService.UnregisterComponent(unregisterComponentMessage.ComponentInfo);
			}
		}

		private class RegisterComponentMessageHandler : IMessageHandler
		{
			private readonly IHeartBeatService _heartBeatService;
			private readonly ZmqSocket _broker;

			public RegisterComponentMessageHandler(IHeartBeatService heartBeatService, ZmqSocket broker)
			{
				_heartBeatService = heartBeatService;
				_broker = broker;
			}

			public void Handle(Envelope envelope)
			{
				var registerComponentMessage = (RegisterComponentMessage)envelope.Message;
				// Registers the component before logging and confirming. It then replaces the
				// message with ComponentRegisteredMessage on the same envelope, so the
				// confirmation travels back along the request's address frames.
				_heartBeatService.RegisterComponent(registerComponentMessage.ComponentInfo);
				Logger.LogInfo("NLB", WorkflowServices.HeartBeatComponentsDeviceHandleRegisterComponentMessageZarejestrowanoKomponent012, null, registerComponentMessage.ComponentInfo.Name, registerComponentMessage.ComponentInfo.ComponentType, envelope.FirstAddress.GetString());
				envelope.Message = new ComponentRegisteredMessage();
				_broker.SendEnvelope(envelope);
			}
		}
	}
}
