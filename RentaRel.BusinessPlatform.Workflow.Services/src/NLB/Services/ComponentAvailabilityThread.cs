/*
 * Runs a blocking loop that refreshes this process's component in the availability store about
 * every 10 seconds until Dispose is called. Run works on the calling thread. Dispose, called from
 * another thread, clears the enabled flag and signals the event, so a pending wait ends at once
 * and the loop exits. An error is logged only at the start of each streak of failures.
 */
using System;
using System.Threading;

using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.Framework.Data;
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
    internal sealed class ComponentAvailabilityThread : IDisposable
    {
        private const int INTERVAL = 10; // sec
        
        private readonly IAvailableComponentsService m_availableComponentsService;
        private readonly ComponentInfo m_componentInfo;

        private readonly ManualResetEvent m_resetEvent;
        private bool m_enabled;

        public ComponentAvailabilityThread(IAvailableComponentsService a_availableComponentsService, IComponentInfoService a_componentInfoService)
        {
            m_componentInfo = a_componentInfoService.ComponentInfo;
            m_availableComponentsService = a_availableComponentsService;
            m_resetEvent = new ManualResetEvent(false);
        }

        public void Run()
        {
            m_enabled = true;

            bool loggingEnabled = true;

            TimeSpan interval = TimeSpan.FromSeconds(INTERVAL);
            
            do
            {
                try
                {
                    using ((SimpleDataContextManager.ContinueScoped()))
                    {
                        m_availableComponentsService.UpdateComponentAvailability(m_componentInfo);
                    }

                    // A success re-arms logging. For example, the sequence fail, fail, succeed,
                    // fail logs only the first and fourth errors.
                    loggingEnabled = true;
                }
                catch (Exception ex)
                {
                    if (loggingEnabled)
                    {
                        Logger.LogError(WorkflowServices.BladPrzyAktualizacjiStatusuKlienta, ex);
                        loggingEnabled = false;
                    }
                }

                // The check avoids waiting a full interval after Dispose has already cleared the
                // flag. The manual-reset event stays set after Dispose, so any later wait returns
                // immediately.
                if (m_enabled)
                    m_resetEvent.WaitOne(interval);
            }
            while (m_enabled);
        }

        public void Dispose()
        {
            m_enabled = false;
            m_resetEvent.Set();
        }
    }
}
