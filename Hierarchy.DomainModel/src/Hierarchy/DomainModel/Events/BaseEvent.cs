using System;

namespace Hierarchy.DomainModel.Events
{
	/// <typeparam name="T">Type of event source</typeparam>
	public abstract class BaseEvent<T>
	{
		/// <summary>
		/// Keeps the object the event is about; it cannot change after construction.
		/// </summary>
		protected BaseEvent(T a_source)
		{
			EventSource = a_source;
		}

		public T EventSource { get; private set; }
	}
}
