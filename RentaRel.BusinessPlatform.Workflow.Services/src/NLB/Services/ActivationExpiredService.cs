/*
 * Loads expired workflow activation requests from the persister and hands each one to the workflow
 * activator to be started again. An exception thrown while loading or starting activations is
 * logged and swallowed, so the caller never sees it.
 */
using System;

using RentaRel.BusinessPlatform.Workflow.Services.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.BusinessPlatform.Workflow.Activation;

using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
    internal class ActivationExpiredService
    {
        private readonly IWorkflowActivationRequestPersister m_workflowActivationRequestPersister;

        private readonly IWorkflowActivator m_workflowActivator;

        public ActivationExpiredService(IWorkflowActivationRequestPersister a_workflowActivationRequestPersister, IWorkflowActivator a_workflowActivator)
        {
            m_workflowActivationRequestPersister = a_workflowActivationRequestPersister;
            m_workflowActivator = a_workflowActivator;
        }

        /// <summary>
        /// A null owner id is forwarded as is. GetExpired decides which requests that selects.
        /// </summary>
        public void EnqueueExpiredActivations(Guid? a_ownerId = null)
        {
            try
            {
                var activations = m_workflowActivationRequestPersister.GetExpired(a_ownerId);
                foreach (WorkflowActivationParameters activaton in activations)
                    m_workflowActivator.ActivateAsync(activaton);
            }
            catch (Exception ex)
            {
                Logger.LogError(WorkflowServices.BladPrzyWczytywaniuAktywacjiDoWykonania, ex);
            }
        }
    }
}
