/*
 * Sends one task message to the in-process component broker, using a new DEALER socket for each
 * call and disposing it when the call ends. Before sending, it marks the message as synchronous or
 * asynchronous and takes the socket identity as its client address. It then stores both through
 * the task persister. The synchronous path waits up to RequestTimeout seconds for a reply and
 * turns it into a normal return or an exception, while the asynchronous path only sends.
 */
using System;
using RentaRel.BusinessPlatform.Core.Infrastructure.Communication.Messages;
using RentaRel.BusinessPlatform.Core.Infrastructure.Configuration;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Exceptions;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using ZeroMQ;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks
{
    internal sealed class TaskMessageSender : ITaskMessageSender
    {
        private readonly IComponentConfiguration _configuration;
        private readonly ZmqContext _context;
        private readonly ITaskPersister _taskPersister;

        public TaskMessageSender(ZmqContext a_context, IComponentConfiguration a_configuration, ITaskPersister a_taskPersister)
        {
            _context = a_context;
            _configuration = a_configuration;
            _taskPersister = a_taskPersister;
        }

        /// <summary>
        /// On timeout, the optional callback gets the still-open socket and the message. Once it
        /// returns, this method returns too and the socket is disposed.
        /// </summary>
        public void SendMessage(TaskMessage a_message, Action<ZmqSocket, TaskMessage> a_timeoutAction)
        {
            using (var requestSocket = _context.CreateInternalRandomSocket(SocketType.DEALER))
            {
                requestSocket.Connect("inproc://ComponentBroker");

                a_message.Async = false;
                // UpdateClient stores these values by message Id, so the Id must already be set.
                a_message.ClientAddress = requestSocket.Identity.GetString();

                _taskPersister.UpdateClient(a_message);

                var request = new Envelope(a_message);
                requestSocket.SendEnvelope(request);

                // A null envelope means no reply came in time; for example, a RequestTimeout of 30
                // waits 30 seconds.
                var receivedEnvelope = requestSocket.ReceiveEnvelope(TimeSpan.FromSeconds(_configuration.RequestTimeout));
                if (receivedEnvelope == null)
                {
                    if (a_timeoutAction != null)
                    {
                        a_timeoutAction(requestSocket, a_message);
                        return;
                    }
                    throw new TimeoutMessageException(a_message, string.Format("Action timeout - services.host did not respond in {0} seconds", _configuration.RequestTimeout));
                }

                // Replies are checked in order: a disconnect notice, then an invalid-task reply,
                // then any type other than TaskDoneMessage. Only TaskDoneMessage lets the method
                // return normally.
                if (receivedEnvelope.Message is ComponentDisconnectedMessage)
                {
                    throw new DisconnectedMessageException(a_message, WorkflowServices.NieMoznaPolaczycSieZServiceHost);
                }
                
                var invalidMessage = receivedEnvelope.Message as InvalidTaskMessage;
                if (invalidMessage != null)
                {
                    throw new InvalidTaskMessageException(a_message, invalidMessage.ErrorMessage);
                }

                if (!(receivedEnvelope.Message is TaskDoneMessage))
                {
                    throw new InvalidMessageTypeException(receivedEnvelope.Message);
                }
            }
        }

        /// <summary>
        /// The socket is disposed right after sending, so no reply is read.
        /// </summary>
        public void SendAsyncMessage(TaskMessage a_message)
        {
            using (var requestSocket = _context.CreateInternalRandomSocket(SocketType.DEALER))
            {
                requestSocket.Connect("inproc://ComponentBroker");

                a_message.Async = true;
                a_message.ClientAddress = requestSocket.Identity.GetString();

                _taskPersister.UpdateClient(a_message);

                var request = new Envelope(a_message);
                requestSocket.SendEnvelope(request);
            }
        }
    }
}
