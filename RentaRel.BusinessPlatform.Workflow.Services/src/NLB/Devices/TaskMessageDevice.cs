/*
 * Connects the component broker to the priority queue device. Task messages that arrive here are
 * forwarded unchanged, over a socket created from the priority queue device, so they can be
 * queued. Task-done and invalid-task messages from the broker frontend are wrapped in a new
 * envelope and sent through the Router socket to the client address the task carries. Messages
 * whose task has no client address are dropped.
 */
using RentaRel.BusinessPlatform.Core.Infrastructure.Communication;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.ServicesHost;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;
using ZeroMQ;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices
{
    internal sealed class TaskMessageDevice : SubscriberDevice
    {
        private readonly ZmqSocket _queue;

        public TaskMessageDevice(ZmqContext context, ServicesHostBroker broker, PriorityQueueDevice priorityQueueDevice)
            : base(context, "inproc://ComponentBroker")
        {
            // The socket comes from the priority queue device, and this device disposes it.
            _queue = priorityQueueDevice.CreateSocketConnection();

            RegisterHandlerForMessage(typeof(TaskMessage), new TaskMessageHandler(_queue));
            RegisterHandlerForMessage(typeof(InvalidTaskMessage), new InvalidTaskMessageHandler(Router));
            RegisterHandlerForMessage(typeof(TaskDoneMessage), new TaskDoneMessageHandler(Router));

            // Only the two reply types are registered with the broker; TaskMessage is handled but
            // not listed here.
            broker.RegisterSocketForFrontendMessages(this, new[] { typeof(InvalidTaskMessage), typeof(TaskDoneMessage) });
        }

        public override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _queue.Dispose();
            }

            base.Dispose(disposing);
        }

        public override string ToString()
        {
            return "TaskMessageDevice";
        }

        private class TaskDoneMessageHandler : IMessageHandler
        {
            private readonly ZmqSocket _backendSocket;

            public TaskDoneMessageHandler(ZmqSocket backendSocket)
            {
                _backendSocket = backendSocket;
            }

            public void Handle(Envelope envelope)
            {
                var taskDoneMessage = (TaskDoneMessage)envelope.Message;
                // With no client address there is nowhere to send the result, so the message is
                // dropped.
                if (taskDoneMessage.TaskMessage.ClientAddress != null)
                {
                    // The new envelope holds only the client address frame, so the original
                    // envelope's routing frames are not carried into the reply.
                    var replyEnvelope = new Envelope(taskDoneMessage);
                    replyEnvelope.AddAddress(taskDoneMessage.TaskMessage.ClientAddress.GetFrame());
                    _backendSocket.SendEnvelope(replyEnvelope);
                }
            }
        }

        private class InvalidTaskMessageHandler : IMessageHandler
        {
            private readonly ZmqSocket _backendSocket;

            public InvalidTaskMessageHandler(ZmqSocket backendSocket)
            {
                _backendSocket = backendSocket;
            }

            public void Handle(Envelope envelope)
            {
                var invalidTaskMessage = (InvalidTaskMessage)envelope.Message;
                // Same routing as task-done: no client address means no reply, otherwise a fresh
                // envelope is addressed to the client alone.
                if (invalidTaskMessage.TaskMessage.ClientAddress != null)
                {
                    var replyEnvelope = new Envelope(invalidTaskMessage);
                    replyEnvelope.AddAddress(invalidTaskMessage.TaskMessage.ClientAddress.GetFrame());
                    _backendSocket.SendEnvelope(replyEnvelope);
                }
            }
        }

        private class TaskMessageHandler : IMessageHandler
        {
            private readonly ZmqSocket _frontendSocket;

            public TaskMessageHandler(ZmqSocket frontendSocket)
            {
                _frontendSocket = frontendSocket;
            }

            public void Handle(Envelope envelope)
            {
                // The whole envelope, address frames included, is forwarded to the priority queue
                // device, whose TaskMessageHandler queues it by priority.
                _frontendSocket.SendEnvelope(envelope);
            }
        }
    }
}
