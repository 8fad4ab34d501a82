namespace Hierarchy.DomainModel.Events.HierarchyEvents
{
	/// <summary>
	/// Event throws when hierarchy has activated
	/// </summary>
	public class HierarchyActivateEvent<T, TC> : BaseExceptionEvent<T> where T : Hierarchy<TC> where TC : HierarchyElement<TC>
	{
		/// <summary>
		/// Thrown as an exception to report that a hierarchy has been activated.
		/// </summary>
		public HierarchyActivateEvent(T a_source) : base(a_source) { }
	}
}
