/*
 * Minimal disposable base for provider contexts. It exposes the workflow info and a provider
 * factory, and its Dispose only raises the Disposed event so that owners can react.
 */
using System;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers.Online;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers.Context
{
    public abstract class ProcessDataProviderContextBase : IDisposable
    {
        public abstract WorkflowInfo WorkflowInfo { get; }

        public event EventHandler Disposed;

        public virtual void Dispose()
        {
            if (Disposed != null)
            {
                Disposed(this, EventArgs.Empty);
            }
        }

        public abstract ProcessDataProvider CreateProcessDataProvider();
    }
}
