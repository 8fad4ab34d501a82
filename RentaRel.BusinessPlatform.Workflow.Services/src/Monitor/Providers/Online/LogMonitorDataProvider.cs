/*
 * Polls the log reader once a second for entries that mention a workflow instance. Each new batch
 * is emitted until cancellation is requested through Dispose.
 */
using System;
using System.Linq;
using System.Threading;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers.Online
{
    class LogMonitorDataProvider : OnlineDataProviderBase<LogDataItem>
    {
        private readonly ILogReaderExt m_logReaderExt;

        public LogMonitorDataProvider(Guid a_workflowInstanceId)
            : base(a_workflowInstanceId)
        {
            m_logReaderExt = ObjectBuilder.GetInstance<ILogReaderExt>("4LogMonitor");
        }

        protected override void CollectData()
        {
            var filter = new LogReaderFilter
            {
                Message = WorkflowInstanceId.ToString(),
                SubstringCount = -1
            };

            while (!CancellationRequested)
            {
                LogDataItem item = null;
                using (SimpleDataContextManager.ContinueScoped())
                {
                    var result = m_logReaderExt.Read(filter);
                    item = new LogDataItem
                    {
                        LogItems = result.ToArray()
                    };
                }

                if (item.LogItems.Any())
                {
                    // Moving Begin past the highest EntryID seen makes the next read return only
                    // newer entries. For example, after entries 10 to 14 the next read starts at
                    // 15.
                    filter.Begin = item.LogItems.Max(a_item => a_item.EntryID) + 1;
                    OnNext(item);
                }

                // Checking again before sleeping lets a Dispose made during the read end the loop
                // without one more one-second wait.
                if (CancellationRequested)
                {
                    break;
                }

                Thread.Sleep(1000);
            }
        }
    }
}
