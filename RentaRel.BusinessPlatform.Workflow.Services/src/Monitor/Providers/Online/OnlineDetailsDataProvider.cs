/*
 * Polls the process monitor service once a second for the details of a workflow instance and emits
 * each non-null result. Polling stops when the given execution index reports Finished or when
 * cancellation is requested.
 */
using System;
using System.Threading;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data;
using RentaRel.Framework;
using RentaRel.Framework.Data;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers.Online
{
    class OnlineDetailsDataProvider : OnlineDataProviderBase<DetailsDataItem>
    {
        private readonly int m_executionIndex;
        private readonly IWorkflowProcessMonitorService m_monitorService;

        public OnlineDetailsDataProvider(Guid a_workflowInstanceId, int executionIndex)
            : base(a_workflowInstanceId)
        {
            m_executionIndex = executionIndex;
            m_monitorService = ObjectBuilder.GetInstance<IWorkflowProcessMonitorService>();
        }

        protected override void CollectData()
        {
            while (!CancellationRequested)
            {
                DetailsDataItem item = null;
                using (SimpleDataContextManager.ContinueScoped())
                {
                    // Null bounds request the details without a date range on every poll.
                    item = m_monitorService.GetDetails(WorkflowInstanceId, null, null);
                }

                if (item != null)
                {
                    OnNext(item);

                    // HasFlag ends the loop for any status that includes Finished, for example
                    // Finished combined with Error. The item is emitted before this check, so
                    // subscribers see the final state.
                    if (item.GetProcessStatus(m_executionIndex).HasFlag(WorkflowStateMachine.ExecutionStatus.Finished))
                    {
                        break;
                    }
                }

                if (CancellationRequested)
                {
                    break;
                }

                Thread.Sleep(1000);
            }
        }
    }
}
