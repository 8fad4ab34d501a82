namespace Hierarchy.DomainModel.Events.HierarchyEvents
{
	/// <summary>
	/// Event throws when hierarchy has natively saved
	/// </summary>
	public class HierarchySaveCompletedEvent<T, TC> : BaseExceptionEvent<T> where T : Hierarchy<TC> where TC : HierarchyElement<TC>
	{
		/// <summary>
		/// Thrown as an exception once a hierarchy has been saved.
		/// </summary>
		public HierarchySaveCompletedEvent(T a_source) : base (a_source) { }
	}
}
