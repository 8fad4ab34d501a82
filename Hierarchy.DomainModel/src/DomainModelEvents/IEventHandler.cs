using System;

namespace DomainModelEvents
{
	/// <summary>
	/// Interface implemented by a class handling particular events
	/// </summary>
	public interface IEventHandler
	{
		/// <summary>
		/// Handle the event(s), either through Single Dispatch or otherwise
		/// </summary>
		void Handle(object a_eventArgs);
	}

    /// <summary>
    /// Interface implemented by a class handling particular events
    /// </summary>
    public interface IEventHandler<T>
    {
        /// <summary>
        /// Handle the event.
        /// </summary>
        void Handle(T a_eventArgs);
    }
}
