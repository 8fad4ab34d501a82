/*
 * Reloads persisted tasks, optionally only those for one client address, and hands them to the
 * task queue service for re-queuing. Any exception that reaches this method from loading or
 * queuing is logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;

using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
    internal class PersistedTasksInitializationService
    {
        private readonly ITaskPersister m_taskPersister;

        private readonly ITaskMessageQueueService m_taskMessageQueueService;

        public PersistedTasksInitializationService(ITaskPersister a_taskPersister, ITaskMessageQueueService a_taskMessageQueueService)
        {
            m_taskPersister = a_taskPersister;
            m_taskMessageQueueService = a_taskMessageQueueService;
        }

        public void EnqueuePersistedTasks(string a_clientAddress = null)
        {
            try
            {
                IEnumerable<TaskMessage> tasks = m_taskPersister.GetTasks(a_clientAddress);
                // With TaskMessageQueueService, this call blocks until every task with a positive
                // id has waited out any live lock and been either sent or dropped.
                m_taskMessageQueueService.EnqueueTasks(tasks);
            }
            catch (Exception ex)
            {
                Logger.LogError(WorkflowServices.PersistedTasksInitializatioServiceEnqueuePersistedTasksBladPrzyWczytywaniuZadanDoWykonania, ex);
            }
        }
    }
}
