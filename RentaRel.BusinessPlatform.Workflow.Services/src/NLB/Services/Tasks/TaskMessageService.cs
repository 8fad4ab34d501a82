/*
 * Wraps task sending with bookkeeping. Each message is first saved through the task manager and
 * then handed to the sender; if sending throws, the task is cancelled through the task manager and
 * the exception is passed on. Synchronous sends pass HandleTimeout to the sender as its timeout
 * callback, and it asks the lock service for the lock on the message id under the socket identity.
 * Getting the lock ends in a timeout exception. Failing to get it makes the caller wait once more
 * on the same socket until the returned lock's OwnedUntil moment, then check the reply the way the
 * sender does.
 */
using System;
using ZeroMQ;
using RentaRel.BusinessPlatform.Core.Infrastructure.Communication.Messages;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Exceptions;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks
{
    internal sealed class TaskMessageService : ITaskMessageService
    {
        private readonly ITaskMessageSender m_taskMessageSender;
        private readonly ITaskLockService m_taskLockService;
        private readonly ITaskManager m_taskManager;

        public TaskMessageService(ITaskMessageSender a_taskMessageSender, ITaskLockService a_taskLockService, ITaskManager a_taskManager)
        {
            m_taskMessageSender = a_taskMessageSender;
            m_taskLockService = a_taskLockService;
            m_taskManager = a_taskManager;
        }

        public void SendMessage(TaskMessage a_message)
        {
            // The lambda ignores its argument and uses a_message, which is the same object that
            // SendMessageCore passes in.
            SendMessageCore(a_message, x => m_taskMessageSender.SendMessage(a_message, HandleTimeout));
        }

        public void SendAsyncMessage(TaskMessage a_message)
        {
            SendMessageCore(a_message, x => m_taskMessageSender.SendAsyncMessage(x));
        }

        private void SendMessageCore(TaskMessage a_message, Action<TaskMessage> a_send)
        {
            m_taskManager.SaveTask(a_message);

            try
            {
                // Exceptions thrown in HandleTimeout also happen inside this call, so a timeout
                // cancels the saved task as well.
                a_send(a_message);
            }
            catch
            {
                m_taskManager.CancelTask(a_message);
                throw;
            }
        }

        private void HandleTimeout(ZmqSocket a_socket, TaskMessage a_message)
        {
            TaskLock taskLock;
            var isOwned = m_taskLockService.TryLock(a_message.Id, a_socket.Identity.GetString(), out taskLock);
            if (!isOwned)
            {
                // The wait lasts until OwnedUntil; a missing or already passed moment counts as a timeout.
                if (taskLock == null || !taskLock.OwnedUntil.HasValue)
                {
                    throw new TimeoutMessageException(a_message);
                }

                // This subtracts DateTime.UtcNow from OwnedUntil. For example, if OwnedUntil lies
                // 6 seconds ahead, the second receive waits 6 seconds.
                var waitSpan = taskLock.OwnedUntil.Value - DateTime.UtcNow;
                if (waitSpan <= TimeSpan.Zero)
                {
                    throw new TimeoutMessageException(a_message);
                }

                var receivedEnvelope = a_socket.ReceiveEnvelope(waitSpan);
                if (receivedEnvelope == null)
                {
                    throw new TimeoutMessageException(a_message);
                }
                
                // Unlike the sender's first check, a disconnect notice is not singled out here, so
                // it ends in InvalidMessageTypeException.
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
            else
            {
                throw new TimeoutMessageException(a_message);
            }
        }
    }
}
