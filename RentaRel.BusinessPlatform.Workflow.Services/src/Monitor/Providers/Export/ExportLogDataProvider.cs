/*
 * Exports the log entries that mention a workflow instance. It reads them in one request from the
 * log reader registered under "4LogMonitor", filtering by the instance id as message text and by
 * the optional date bounds.
 */
using System;
using System.Linq;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers.Export
{
    class ExportLogDataProvider : ExportDataProviderBase<LogDataItem>
    {
        private readonly ILogReaderExt m_logReaderExt;

        public ExportLogDataProvider(Guid a_workflowInstanceId, DateTime? a_dateFrom, DateTime? a_dateTo)
            : base(a_workflowInstanceId, a_dateFrom, a_dateTo)
        {
            m_logReaderExt = ObjectBuilder.GetInstance<ILogReaderExt>("4LogMonitor");
        }

        protected override void CollectData()
        {
            // A PageSize of Int32.MaxValue with PageIndex 0 asks for every match in a single page.
            var filter = new LogReaderFilter
            {
                Message = WorkflowInstanceId.ToString(),
                SubstringCount = -1,
                PageSize = Int32.MaxValue,
                PageIndex = 0
            };

            if (DateFrom.HasValue == true)
            {
                filter.CreatedAfterOrEqual = DateFrom.Value;
            }

            // Each bound is applied only when given, so a null leaves that side of the range open.
            if (DateTo.HasValue == true)
            {
                filter.CreatedBefore = DateTo.Value;
            }

            LogDataItem item = null;
            using (SimpleDataContextManager.ContinueScoped())
            {
                var result = m_logReaderExt.Read(filter);
                item = new LogDataItem
                {
                    LogItems = result.ToArray()
                };
            }

            // An empty result emits nothing, so the export then completes without a log item.
            if (item.LogItems.Any())
            {
                OnNext(item);
            }
        }
    }
}
