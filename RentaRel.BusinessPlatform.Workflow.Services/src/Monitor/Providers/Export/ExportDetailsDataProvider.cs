/*
 * Exports the details of one workflow instance with a single GetDetails call to the process
 * monitor service, limited to the date range, and emits at most one item.
 */
using System;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data;
using RentaRel.Framework;
using RentaRel.Framework.Data;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers.Export
{
    class ExportDetailsDataProvider : ExportDataProviderBase<DetailsDataItem>
    {
        private readonly IWorkflowProcessMonitorService m_monitorService;

        public ExportDetailsDataProvider(Guid a_workflowInstanceId, DateTime? a_dateFrom, DateTime? a_dateTo)
            : base(a_workflowInstanceId, a_dateFrom, a_dateTo)
        {
            m_monitorService = ObjectBuilder.GetInstance<IWorkflowProcessMonitorService>();
        }

        protected override void CollectData()
        {
            DetailsDataItem item;
            // The service call runs inside a continued data-context scope. A null result emits
            // nothing, and the base then completes with no items.
            using (SimpleDataContextManager.ContinueScoped())
            {
                item = m_monitorService.GetDetails(WorkflowInstanceId, DateFrom, DateTo);
            }

            if (item != null)
            {
                OnNext(item);
            }
        }
    }
}
