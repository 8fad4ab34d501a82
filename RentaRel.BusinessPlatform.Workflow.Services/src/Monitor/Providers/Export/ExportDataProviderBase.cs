/*
 * Base for one-shot export providers. Run queues collection on a scheduler thread through
 * Observable.Start, and subclasses implement CollectData to push items through OnNext. The
 * optional DateFrom and DateTo bounds are stored for subclasses to filter by.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers.Export
{
    abstract class ExportDataProviderBase<T> : DataProviderBase<T> where T : IProcessDataItem, new()
    {
        protected DateTime? DateFrom { get; private set; }
        protected DateTime? DateTo { get; private set; }

        public ExportDataProviderBase(Guid a_workflowInstanceId, DateTime? a_dateFrom, DateTime? a_dateTo)
            : base(a_workflowInstanceId)
        {
            DateFrom = a_dateFrom;
            DateTo = a_dateTo;
        }

        public override void Run()
        {
            Observable.Start(() => GetDataForExport());
        }

        /// <summary>
        /// Exactly one terminal signal is sent: OnError if CollectData throws, otherwise
        /// OnCompleted after it returns.
        /// </summary>
        protected void GetDataForExport()
        {
            Thread.CurrentThread.IsBackground = true;
            try
            {
                CollectData();
            }
            catch (Exception error)
            {
                OnError(error);
                return;
            }

            OnCompleted();
        }

        protected abstract void CollectData();
    }
}
