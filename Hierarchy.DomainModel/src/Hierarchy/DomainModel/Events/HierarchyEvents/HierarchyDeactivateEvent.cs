namespace Hierarchy.DomainModel.Events.HierarchyEvents
{
	/// <summary>
	/// Event throws when hierarchy has deactivated
	/// </summary>
	public class HierarchyDeactivateEvent<T, TC> : BaseExceptionEvent<T> where T : Hierarchy<TC> where TC : HierarchyElement<TC>
	{
		/// <summary>
		/// Thrown as an exception to report that a hierarchy has been deactivated.
		/// </summary>
		public HierarchyDeactivateEvent(T a_source) : base(a_source) { }
	}
}
