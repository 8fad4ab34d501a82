using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers
{
	/// <summary>
	/// Type defining data provider.
	/// </summary>
	public sealed class ProcessDataProvider : IDisposable
	{
		/// <summary>
		/// Observable package.
		/// </summary>
		public ReplaySubject<IProcessDataItem> ObservablePackage { get; }

		/// <summary>
		/// Keyed by the runtime type of each provider's observable, not by provider type. Two
		/// providers whose observables share a runtime type would collide on Add.
		/// </summary>
		private readonly Dictionary<Type, IDisposable> m_subscriptions;
		private readonly Dictionary<Type, IDataProvider<IProcessDataItem>> m_activeProviders;
		private readonly Dictionary<Type, IDataProvider<IProcessDataItem>> m_availableProviders;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ProcessDataProvider()
		{
			// A replay subject, so late subscribers still receive every item already produced.
			ObservablePackage = new ReplaySubject<IProcessDataItem>();

			m_subscriptions = new Dictionary<Type, IDisposable>();
			m_activeProviders = new Dictionary<Type, IDataProvider<IProcessDataItem>>();
			m_availableProviders = new Dictionary<Type, IDataProvider<IProcessDataItem>>();
		}

		/// <summary>
		/// Method for adding available data provider.
		/// </summary>
		/// <typeparam name="T">Provider type.</typeparam>
		/// <param name="a_dataProvider">Data provider.</param>
		/// <returns>Data provider.</returns>
		public ProcessDataProvider AddProvider<T>(T a_dataProvider) where T : IDataProvider<IProcessDataItem>
		{
			// Registering the same T twice throws ArgumentException from Dictionary.Add.
			m_availableProviders.Add(typeof(T), a_dataProvider);
			return this;
		}

		/// <summary>
		/// Method running all registered providers.
		/// </summary>
		public void RunProviders()
		{
			// All three providers must have been added first; a missing one throws
			// KeyNotFoundException. Calling this twice throws on the second Add.
			WithProvider<IDataProvider<LogDataItem>>()
				.WithProvider<IDataProvider<TrackingDataItem>>()
				.WithProvider<IDataProvider<DetailsDataItem>>();

			Run();
		}

		/// <summary>
		/// Method running all requested data (active) providers.
		/// </summary>
		public void Run()
		{
			// Runs in dictionary order. A synchronous provider may complete before the later
			// providers are started.
			foreach (var dataProvider in m_activeProviders)
				dataProvider.Value.Run();
		}

		/// <summary>
		/// Method for specifying data providers which are suppose to run.
		/// </summary>
		/// <typeparam name="T">Provider type.</typeparam>
		/// <returns>Self.</returns>
		public ProcessDataProvider WithProvider<T>() where T : IDataProvider<IProcessDataItem>
		{
			var dataProvider = m_availableProviders[typeof(T)];
			SubscribeOnObservable(dataProvider.ObservableDataPackageItem);
			m_activeProviders.Add(typeof(T), dataProvider);
			return this;
		}

		/// <summary>
		/// IDisposable implementation.
		/// </summary>
		public void Dispose()
		{
			foreach (var availableProvider in m_availableProviders.Values)
				availableProvider.Dispose();

			m_availableProviders.Clear();
			m_activeProviders.Clear();
			m_subscriptions.Clear();
		}

		private void SubscribeOnObservable(IObservable<IProcessDataItem> a_observableDataPackageItem)
		{
			var type = a_observableDataPackageItem.GetType();
			// Synchronize serializes the callbacks of this one source. The shared package
			// completes only when every subscription has completed, while the first error from any
			// source ends the package.
			var result = a_observableDataPackageItem.Synchronize().Subscribe(OnNext, OnError, () => DisposeSubscription(type));
			m_subscriptions.Add(type, result);
		}

		private void OnNext(IProcessDataItem a_packageDataItem)
		{
			ObservablePackage.OnNext(a_packageDataItem);
		}

		private void OnError(Exception e)
		{
			ObservablePackage.OnError(e);
		}

		private void DisposeSubscription(Type a_type)
		{
			if (m_subscriptions.TryGetValue(a_type, out var subscription))
			{
				m_subscriptions.Remove(a_type);
				subscription.Dispose();

				// The package completes when the last active provider completes.
				if (m_subscriptions.Count == 0)
					ObservablePackage.OnCompleted();
			}
		}
	}
}
