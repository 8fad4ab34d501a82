/*
 * Base for polling providers. Run starts CollectData on a background thread, and the loop there
 * checks CancellationRequested, which Dispose sets instead of releasing anything.
 */
using System;
using System.Reactive.Linq;
using System.Threading;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers.Online
{
    abstract class OnlineDataProviderBase<T> : DataProviderBase<T> where T : Data.IProcessDataItem, new()
    {
        protected bool CancellationRequested { get; private set; }

        public OnlineDataProviderBase(Guid a_workflowInstanceId)
            : base(a_workflowInstanceId)
        {
        }

        public override void Run()
        {
            Observable.Start(() => StartCollectingData());
        }

        protected void StartCollectingData()
        {
            Thread.CurrentThread.IsBackground = true;
            try
            {
                CollectData();
            }
            catch (Exception error)
            {
                OnError(error);
                // The inherited Dispose runs only after collection has ended and the terminal
                // signal has been sent, whether by error or by completion. The overridden Dispose
                // only requests the stop.
                base.Dispose();
                return;
            }

            OnCompleted();

            base.Dispose();
        }

        public override void Dispose()
        {
            CancellationRequested = true;
        }

        protected abstract void CollectData();
    }
}
