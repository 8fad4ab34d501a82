/*
 * Keeps this component registered with the broker and watches the link with heartbeats. The device
 * subscribes to four message types forwarded from the broker frontend and routes them to handlers
 * that share one HeartBeatService. Run sends a register message before polling and an unregister
 * message after. On each poll timeout the service sends a heartbeat request when one is due. If
 * nothing has refreshed its timers for longer than HeartBeatInterval × (HeartBeatLivness + 1)
 * seconds, it sends a disconnect, marks itself disconnected and registers again.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using RentaRel.BusinessPlatform.Core.Infrastructure.Communication;
using RentaRel.BusinessPlatform.Core.Infrastructure.Communication.Messages;
using RentaRel.BusinessPlatform.Core.Infrastructure.Configuration;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;
using RentaRel.Framework;
using ZeroMQ;
using Lang = RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang.WorkflowServices;
using Logger = RentaRel.Framework.Log.Logger;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients
{
	internal sealed class HeartBeatDevice : SubscriberDevice
	{
		private readonly ZmqSocket _broker;
		private readonly HeartBeatService _heartBeatService;

		public HeartBeatDevice(ZmqContext context, ComponentBroker broker, IComponentConfiguration configuration)
			: base(context, "inproc://HeartBeatDevice")
		{
			// The device owns this broker connection: the service and the request handler send on
			// it, and it is disposed with the device.
			_broker = broker.CreateSocketConnection();
			_heartBeatService = new HeartBeatService(_broker, configuration);

			// One handler instance serves both heartbeat and task responses, since for both it
			// only pushes the two deadlines forward.
			var hbResponseMessageHandler = new HbResponseMessageHandler(_heartBeatService);

			RegisterHandlerForMessage(typeof(ComponentRegisteredMessage), new ComponentRegisteredMessageHandler(_heartBeatService));
			RegisterHandlerForMessage(typeof(HbRequestMessage), new HeartBeatRequestMessageHandler(_broker, _heartBeatService));
			RegisterHandlerForMessage(typeof(HbResponseMessage), hbResponseMessageHandler);
			RegisterHandlerForMessage(typeof(TaskResponseMessage), hbResponseMessageHandler);

			broker.RegisterSocketForFrontendMessages(this, new[] { typeof(ComponentRegisteredMessage), typeof(HbRequestMessage), typeof(HbResponseMessage), typeof(TaskResponseMessage) });
		}

		public override void Dispose(bool disposing)
		{
			if (disposing)
				_broker.Dispose();

			base.Dispose(disposing);
		}

		public override void Run()
		{
			// Registration goes out before base.Run and unregistration after it returns. An
			// exception from base.Run skips the unregister message.
			_heartBeatService.RegisterComponent();

			base.Run();

			_heartBeatService.UnregisterComponent();
		}

		protected override void OnPollTimeout()
		{
			try
			{
				// Exceptions are logged and not rethrown from the poll timeout. The logger also
				// receives whether the device has stopped running.
				_heartBeatService.HeartBeatTimeout();
			}
			catch (Exception e)
			{
				LoggerHelper.LogMessageHandlerException(this, e, !IsRunning);
			}
		}

		public override string ToString()
		{
			return "HeartBeatDevice";
		}

		private sealed class HeartBeatService
		{
			private readonly IComponentConfiguration _configuration;
			private DateTime _heartBeatAt;
			private DateTime _disconnectedTime;
			private readonly ZmqSocket _broker;
			private bool Connected { get; set; }

			public HeartBeatService(ZmqSocket broker, IComponentConfiguration configuration)
			{
				_broker = broker;
				_configuration = configuration;
				// Both deadlines start one interval after construction, but they take effect only
				// once Connected becomes true.
				UpdateHeartBeatTime();
				UpdateDisconnectedTime();
			}

			public void RegisterComponent()
			{
				var componentIdentifierService = ObjectBuilder.GetInstance<IComponentInfoService>();
				var componentInfo = componentIdentifierService.ComponentInfo;
				var envelope = new Envelope {Message = new RegisterComponentMessage {ComponentInfo = componentInfo}};

				_broker.SendEnvelope(envelope);
			}

			public void UnregisterComponent()
			{
				var componentIdentifierService = ObjectBuilder.GetInstance<IComponentInfoService>();
				var componentInfo = componentIdentifierService.ComponentInfo;
				var envelope = new Envelope {Message = new UnregisterComponentMessage {ComponentInfo = componentInfo}};

				_broker.SendEnvelope(envelope);
			}

			/// <summary>
			/// Handle timeout. Shuld be called when ZmqPoller timeout is reached.
			/// </summary>
			public void HeartBeatTimeout()
			{
				// Connected is set only by a ComponentRegisteredMessage and cleared by a
				// disconnect. After one disconnect, no further heartbeat requests or
				// re-registrations are sent until a new confirmation arrives.
				if (!Connected)
					return;

				// _disconnectedTime already lies one interval past the last contact. With an
				// interval of 5 and a livness of 3, the disconnect fires 5 + 15 = 20 seconds after
				// that contact.
				if (DateTime.UtcNow > _disconnectedTime.AddSeconds(_configuration.HeartBeatInterval * _configuration.HeartBeatLivness))
				{
					SendDisconnectMessage();
					ConnectionError();
					RegisterComponent();
				}
				else if (DateTime.UtcNow > _heartBeatAt)
				{
					// Sending pushes _heartBeatAt a full interval ahead. With an interval of 5, a
					// silent link gets one request every 5 seconds; any incoming message also
					// postpones the next request.
					SendHbRequest();
					UpdateHeartBeatTime();
				}
			}

			public void UpdateHeartBeatTime()
			{
				_heartBeatAt = DateTime.UtcNow.AddSeconds(_configuration.HeartBeatInterval);
			}

			public void UpdateDisconnectedTime()
			{
				_disconnectedTime = DateTime.UtcNow.AddSeconds(_configuration.HeartBeatInterval);
			}

			private void SendHbRequest()
			{
				var envelope = new Envelope(new HbRequestMessage());
				_broker.SendEnvelope(envelope);
			}

			private void SendDisconnectMessage()
			{
				var envelope = new Envelope(new ComponentDisconnectedMessage());
				_broker.SendEnvelope(envelope);
			}

			public void ConnectionSuccess()
			{
				Connected = true;
				Logger.LogInfo("NLB", Lang.ClientToServiceHostProxy_NotifyHeartBeatDevice, null, _configuration.ServicesHostAddress);
			}

			private void ConnectionError()
			{
				Connected = false;
				Logger.LogError("NLB", Lang.ClientToServiceHostProxy_HandleHbTimeoutMessage, null, _configuration.ServicesHostAddress);
			}
		}

		private sealed class ComponentRegisteredMessageHandler : IMessageHandler
		{
			private readonly HeartBeatService _heartBeatService;

			public ComponentRegisteredMessageHandler(HeartBeatService heartBeatService)
			{
				_heartBeatService = heartBeatService;
			}

			public void Handle(Envelope envelope)
			{
				// Marking the link connected and pushing both deadlines an interval ahead gives a
				// fresh registration a full grace period before the next check.
				_heartBeatService.ConnectionSuccess();
				_heartBeatService.UpdateHeartBeatTime();
				_heartBeatService.UpdateDisconnectedTime();
			}
		}

		private class HbResponseMessageHandler : IMessageHandler
		{
			private readonly HeartBeatService _heartBeatService;

			public HbResponseMessageHandler(HeartBeatService heartBeatService)
			{
				_heartBeatService = heartBeatService;
			}

			public void Handle(Envelope envelope)
			{
				_heartBeatService.UpdateHeartBeatTime();
				_heartBeatService.UpdateDisconnectedTime();
			}
		}

		private class HeartBeatRequestMessageHandler : IMessageHandler
		{
			private readonly ZmqSocket _socket;
			private readonly HeartBeatService _heartBeatService;

			public HeartBeatRequestMessageHandler(ZmqSocket socket, HeartBeatService heartBeatService)
			{
				_socket = socket;
				_heartBeatService = heartBeatService;
			}

			public void Handle(Envelope envelope)
			{
				// The request's envelope is reused with only its message replaced, so the response
				// keeps the request's other envelope data.
				envelope.Message = new HbResponseMessage();
				_socket.SendEnvelope(envelope);
				_heartBeatService.UpdateHeartBeatTime();
				_heartBeatService.UpdateDisconnectedTime();
			}
		}
	}
}
