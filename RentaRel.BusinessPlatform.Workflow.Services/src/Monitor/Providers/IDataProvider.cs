/*
 * Disposable, covariant provider that exposes data items as an IObservable and has a parameterless
 * Run.
 */
using System;

using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers
{
  public interface IDataProvider<out T> : IDisposable where T : IProcessDataItem
  {
    IObservable<T> ObservableDataPackageItem { get; }

    void Run();
  }
}
