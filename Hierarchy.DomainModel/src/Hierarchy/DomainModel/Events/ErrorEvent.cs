namespace Hierarchy.DomainModel.Events
{
	/// <summary>
	/// Throws an event when an error has occured
	/// </summary>
	/// <typeparam name="T">Type of event source</typeparam>
	public class ErrorEvent<T> : BaseExceptionEvent<T>
	{
		/// <summary>
		/// Generic error carrier that is thrown with the failing item as its source.
		/// </summary>
		public ErrorEvent(T a_item) : base(a_item) { }
	}
}
