namespace Hierarchy.DomainModel.Events.HierarchyEvents
{
	/// <summary>
	/// Event throws when hierarchy has added relation
	/// </summary>
	public class HierarchyAddRelationEvent<T, TC> : BaseExceptionEvent<T> where T : Hierarchy<TC> where TC : HierarchyElement<TC>
	{
		/// <summary>
		/// Thrown as an exception to report that a relation was added to a hierarchy.
		/// </summary>
		public HierarchyAddRelationEvent(T a_source) : base(a_source) { }
	}
}
