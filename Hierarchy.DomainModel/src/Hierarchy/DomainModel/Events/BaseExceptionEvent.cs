/*
 * Exception base class for events that can be thrown, carrying the object that raised them as
 * EventSource.
 */
using System;

namespace Hierarchy.DomainModel.Events
{
	/// <typeparam name="T">Type of event source</typeparam>
	public abstract class BaseExceptionEvent<T> : Exception
	{
		protected BaseExceptionEvent(T a_source)
		{
			EventSource = a_source;
		}

		public T EventSource { get; private set; }
	}
}
