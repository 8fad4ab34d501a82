/*
 * Dispatches a task message to the handler registered under the runtime type name of its payload.
 * Messages with a positive id are persisted tasks. They run only after a lock is taken in this
 * component's name, and a handler failure closes the task as an error. Messages with an id of zero
 * or below run without a lock and are always removed from the task collection afterwards. Failures
 * are logged rather than rethrown, except those from resolving the handler.
 */
using System;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.WorkerDevices;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;

using RentaRel.Framework;
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
    internal class TaskMessageHandlerService : ITaskMessageHandlerService
    {
        private readonly ComponentInfo m_componentInfo;
        private readonly ITaskLockService m_lockService;
        private readonly ITaskCloseService m_taskCloseService;
        private readonly ITaskCollectionService m_collectionService;

        public TaskMessageHandlerService(IComponentInfoService a_componentInfoService, ITaskLockService a_lockService, ITaskCloseService a_taskCloseService, ITaskCollectionService a_collectionService)
        {
            m_componentInfo = a_componentInfoService.ComponentInfo;
            m_lockService = a_lockService;
            m_taskCloseService = a_taskCloseService;
            m_collectionService = a_collectionService;
        }

        public void HandleMessage(TaskMessage a_message)
        {
            // Object must be non-null, or GetType throws before any handler is chosen. For
            // example, a TimerExpiredMessage payload selects the handler keyed
            // "TimerExpiredMessage".
            string key = a_message.Object.GetType().Name;

            ITaskMessageHandler handler = ObjectBuilder.GetInstance<ITaskMessageHandler>(key);

            if (a_message.Id > 0)
            {
                LockAndHandle(a_message, key, handler);
            }
            else
            {
                Handle(a_message, key, handler);
            }
        }

        private void LockAndHandle(TaskMessage a_message, string a_key, ITaskMessageHandler a_handler)
        {
            try
            {
                TaskLock taskLock;
                // The component name is passed as the lock owner. On failure, taskLock carries
                // whatever lock state the service returned, or null.
                if (m_lockService.TryLock(a_message.Id, m_componentInfo.Name, out taskLock))
                {
                    try
                    {
                        a_handler.Handle(a_message);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(WorkflowServices.WystapilBladPodczasWykonaniaHandlerADlaZadania0Id1, ex, a_key, a_message.Id);
                        // The handler's exception is passed on so the task is closed as an error.
                        // If this close itself throws, the outer catch logs it.
                        m_taskCloseService.CloseErrorTask(a_message, ex);
                        return;
                    }
                }
                else
                {
                    // A lock returned in a status other than Locked produces the status warning. A
                    // null lock, or one still Locked, produces the owner warning, and both logged
                    // values are null when no lock came back.
                    if (taskLock != null && taskLock.Status != TaskStatus.Locked)
                    {

                        Logger.LogWarning(WorkflowServices.NieUdaloSieZalozycLockANaWybranymTaskuTaskJestWStatusie0, taskLock.Status);
                    }
                    else
                    {
                        Logger.LogWarning(WorkflowServices.NieUdaloSieZalozycLockANaWybranymTaskuTaskJestZalockowanyPrzez01, taskLock?.OwnerId, taskLock?.OwnedUntil);
                    }

                    // When the lock cannot be taken, the task is removed from the collection
                    // without running.
                    m_collectionService.RemoveTask(a_message);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(WorkflowServices.WystapilBladPodczasZakladaniaLocka, ex);
            }
        }

        private void Handle(TaskMessage a_message, string a_key, ITaskMessageHandler a_handler)
        {
            try
            {
                a_handler.Handle(a_message);
            }
            catch (Exception ex)
            {
                Logger.LogError(WorkflowServices.WystapilBladPodczasWykonaniaHandlerADlaZadania0Id1, ex, a_key, a_message.Id);
            }
            finally
            {
                // This runs after both success and failure, so an unlocked message is removed even
                // if its handler throws.
                m_collectionService.RemoveTask(a_message);
            }
        }
    }
}
