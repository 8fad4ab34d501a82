/*
 * Base for providers that push process data items of one type to subscribers. A derived class
 * implements Run and reports items, completion or errors through the protected OnNext, OnCompleted
 * and OnError, which forward to a private subject exposed read-only as an observable.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers
{
	/// <summary>
	/// Type defining a base class for all process data providers.
	/// </summary>
	public abstract class DataProviderBase<T> : IDataProvider<T> where T : IProcessDataItem
	{
		private Subject<T> m_dataItemSubject;
		protected Guid WorkflowInstanceId { get; }

		public IObservable<T> ObservableDataPackageItem => m_dataItemSubject.AsObservable();

		protected DataProviderBase(Guid a_workflowInstanceId)
		{
			WorkflowInstanceId = a_workflowInstanceId;

			m_dataItemSubject = new Subject<T>();
		}

		public abstract void Run();

		protected virtual void OnNext(T a_item)
		{
			m_dataItemSubject?.OnNext(a_item);
		}

		protected virtual void OnCompleted()
		{
			m_dataItemSubject?.OnCompleted();
		}

		protected virtual void OnError(Exception a_error)
		{
			m_dataItemSubject?.OnError(a_error);
		}

		public virtual void Dispose()
		{
			m_dataItemSubject?.Dispose();
			// Setting the subject to null turns later OnNext, OnCompleted and OnError calls into
			// no-ops through their null-conditional calls.
			m_dataItemSubject = null;
		}
	}
}
