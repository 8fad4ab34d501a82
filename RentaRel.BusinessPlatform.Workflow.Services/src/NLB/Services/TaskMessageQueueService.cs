/*
 * Re-queues persisted tasks into the in-process queue device, each on its own parallel worker.
 * Before sending, a worker reads the task's lock, and tasks with no lock or not in Locked status
 * are dropped. A task whose owner holds it until a future time is sent only after sleeping until
 * then and finding it still Locked. Messages go out as envelopes over one DEALER socket connected
 * to the inproc QueueDevice endpoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;

using RentaRel.Framework.Data;
using RentaRel.Framework.Log;

using ZeroMQ;

using TaskStatus = RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients.TaskStatus;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
    internal sealed class TaskMessageQueueService : ITaskMessageQueueService, IDisposable
    {
        private readonly ITaskLockService m_lockService;
        private readonly ZmqSocket m_priorityQueueIn;

        public TaskMessageQueueService(ZmqContext a_context, ITaskLockService a_lockService)
        {
            m_lockService = a_lockService;

            m_priorityQueueIn = a_context.CreateInternalSocket(SocketType.DEALER, "QueueDevice");
            m_priorityQueueIn.Connect("inproc://QueueDevice");
        }

        private void SendToQueueDevice(TaskMessage a_taskMessage)
        {
            var envelope = new Envelope { Message = a_taskMessage };

            // ZeroMQ sockets must not be used from several threads at once, and EnqueueTasks calls
            // this from parallel workers.
            lock (m_priorityQueueIn)
                m_priorityQueueIn.SendEnvelope(envelope);
        }

        public void WaitForLockAndSendToQueue(TaskMessage a_taskMessage)
        {
            TaskLock taskLock;
            using (SimpleDataContextManager.ContinueScoped())
            {
                taskLock = m_lockService.GetLock(a_taskMessage.Id);
            }

            if (taskLock == null)
                return;

            if (taskLock.Status != TaskStatus.Locked)
                return;

            if (!string.IsNullOrEmpty(taskLock.OwnerId) && taskLock.OwnedUntil.HasValue)
            {
                // Example: an OwnedUntil 30 s ahead makes this worker sleep 30 s and then read the
                // lock again. An OwnedUntil already in the past sends at once.
                TimeSpan sleep = taskLock.OwnedUntil.Value - DateTime.UtcNow;

                if (sleep > TimeSpan.Zero)
                {
                    Thread.Sleep(sleep);

                    using (SimpleDataContextManager.ContinueScoped())
                    {
                        taskLock = m_lockService.GetLock(a_taskMessage.Id);
                    }

                    if (taskLock == null || taskLock.Status != TaskStatus.Locked)
                        return;
                }
            }

            SendToQueueDevice(a_taskMessage);
        }

        public void EnqueueTasks(IEnumerable<TaskMessage> a_tasks)
        {
            // Tasks with an id of zero or below are skipped, since only positive ids have locks to
            // read.
            TaskMessage[] tasksArray = a_tasks.Where(msg => msg.Id > 0).ToArray();
            if (tasksArray.Length > 0)
            {
                var queueTaskThreadCount = new ParallelOptions
                {
                    MaxDegreeOfParallelism = tasksArray.Length
                };
                try
                {
                    Parallel.ForEach(tasksArray, queueTaskThreadCount, WaitForLockAndSendToQueue);
                }
                catch (AggregateException ex)
                {
                    Logger.LogError(WorkflowServices.TaskMessageQueueServiceEnqueueTasksWystapilBladPodczasPonownegoKolejkowaniaZadan, ex);
                }
            }
        }

        public void Dispose()
        {
            m_priorityQueueIn.Dispose();
        }
    }
}
