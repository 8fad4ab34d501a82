/*
 * Keeps track of activity timeouts and checks them whenever the device's poll times out.
 * Registered and unregistered timeout messages from the broker frontend are passed to a single
 * TimerExpiredService, which all handlers share through a common base class. That service is built
 * with a socket connected to the priority queue device and with the worker configuration. Each
 * poll timeout calls RetrieveExpiredWorkflows on the service.
 */
using RentaRel.BusinessPlatform.Core.Infrastructure.Communication;
using RentaRel.BusinessPlatform.Core.Infrastructure.Communication.Messages;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.ServicesHost;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services;
using ZeroMQ;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices
{
    internal sealed class TimerExpiredDevice : SubscriberDevice
    {
        private readonly TimerExpiredService m_timerExpiredService;
        private readonly ZmqSocket m_queue;

        public TimerExpiredDevice(
            ZmqContext a_context,
            ServicesHostBroker a_broker,
            PriorityQueueDevice a_queueDevice,
            IWorkerConfiguration a_workerConfiguration,
            IWorkflowServicesConfiguration a_servicesConfiguration)
            : base(a_context, "inproc://TimerExpiredDevice")
        {
            m_queue = a_queueDevice.CreateSocketConnection();
            // The service receives the queue socket at construction and keeps using it, which is
            // why the device owns and disposes both.
            m_timerExpiredService = new TimerExpiredService(m_queue, a_workerConfiguration);

            // Both handlers share the one service instance, so registrations and removals act on
            // the same state.
            RegisterHandlerForMessage(typeof(ActivityTimeoutRegisteredMessage), new ActivityTimeoutRegisteredMessageHandler(m_timerExpiredService));
            RegisterHandlerForMessage(typeof(ActivityTimeoutUnregisteredMessage), new ActivityTimeoutUnregisteredMessageHandler(m_timerExpiredService));

            a_broker.RegisterSocketForFrontendMessages(this, new[]
            {
                typeof(ActivityTimeoutRegisteredMessage), 
                typeof(ActivityTimeoutUnregisteredMessage)
            });
        }

        protected override void OnPollTimeout()
        {
            try
            {
                // Runs on every poll timeout rather than in response to a message.
                m_timerExpiredService.RetrieveExpiredWorkflows();
            }
            catch (System.Exception ex)
            {
                // Exceptions are logged instead of being rethrown, so a failed check does not
                // escape OnPollTimeout. The last argument tells the logger whether the device has
                // already stopped running.
                LoggerHelper.LogMessageHandlerException(this, ex, IsRunning == false);
            }
        }

        public override void Dispose(bool a_disposing)
        {
            if (a_disposing)
            {
                // The service is disposed before the socket it was built with.
                m_timerExpiredService.Dispose();
                m_queue.Dispose();
            }

            base.Dispose(a_disposing);
        }

        public override string ToString()
        {
            return "TimerExpiredDevice";
        }

        #region MessageHandlers

        private sealed class ActivityTimeoutRegisteredMessageHandler : TimerExpiredServiceMessageHandler, IMessageHandler
        {
            public ActivityTimeoutRegisteredMessageHandler(TimerExpiredService a_timerExpiredService)
                : base(a_timerExpiredService)
            {
            }

            public void Handle(RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions.Envelope a_envelope)
            {
                var message = (ActivityTimeoutRegisteredMessage) a_envelope.Message;
                // A registration is keyed by instance id and the message's Ticket value, and also
                // carries the timeout and user id.
                m_timerExpiredService.RegisterActivityTimeout(message.InstanceId, message.Ticket, message.Timeout, message.UserId);
            }
        }

        private sealed class ActivityTimeoutUnregisteredMessageHandler : TimerExpiredServiceMessageHandler, IMessageHandler
        {
            public ActivityTimeoutUnregisteredMessageHandler(TimerExpiredService a_timerExpiredService)
                : base(a_timerExpiredService)
            {
            }

            public void Handle(RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions.Envelope a_envelope)
            {
                var message = (ActivityTimeoutUnregisteredMessage) a_envelope.Message;
                // Removal uses the same instance id and Ticket pair that the registration used.
                m_timerExpiredService.Remove(message.InstanceId, message.Ticket);
            }
        }

        /// <summary>
        /// Gives the handlers one protected field for the shared service, so the registered and
        /// unregistered handlers act on the same instance.
        /// </summary>
        private abstract class TimerExpiredServiceMessageHandler
        {
            protected readonly TimerExpiredService m_timerExpiredService;

            protected TimerExpiredServiceMessageHandler(TimerExpiredService a_timerExpiredService)
            {
                m_timerExpiredService = a_timerExpiredService;
            }
        }

        #endregion
    }
}
