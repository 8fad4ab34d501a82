/*
 * Imports one process data item of type T from a file. A new T reads itself from a StreamReader
 * over the given path, and the result is emitted followed by completion.
 */
using System;
using System.IO;
using System.Reactive.Linq;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers.Import
{
    public class FileDataProvider<T> : DataProviderBase<T> where T : IProcessDataItem, new()
    {
        private readonly string m_processDataItemPath;

        public FileDataProvider(Guid a_workflowInstanceId, string a_processDataItemPath)
            : base(a_workflowInstanceId)
        {
            m_processDataItemPath = a_processDataItemPath;
        }

        public override void Run()
        {
            // With no path, the provider completes at once without emitting, so subscribers still
            // receive a terminal signal.
            if (String.IsNullOrEmpty(m_processDataItemPath))
            {
                OnCompleted();
                return;
            }

            Observable.Start(() => GetProcessDataItem());
        }

        private void GetProcessDataItem()
        {
            var item = new T();
            try
            {
                using (var reader = new StreamReader(m_processDataItemPath))
                {
                    // Read returns the item to emit, cast back to T. An unreadable file or a
                    // failing Read ends the sequence with OnError instead.
                    item = (T)item.Read(reader);
                }
            }
            catch (Exception error)
            {
                OnError(error);
                
                return;
            }

            OnNext(item);

            OnCompleted();
        }
    }
}
