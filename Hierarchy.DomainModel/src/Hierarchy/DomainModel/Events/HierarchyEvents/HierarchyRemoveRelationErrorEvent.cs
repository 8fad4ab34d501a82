namespace Hierarchy.DomainModel.Events.HierarchyEvents
{
	/// <summary>
	/// Event throws when hierarchy has error in remove relation
	/// </summary>
	public class HierarchyRemoveRelationErrorEvent<T> : BaseExceptionEvent<T>
	{
		/// <summary>
		/// Thrown as an exception when removing a relation from a hierarchy fails.
		/// </summary>
		public HierarchyRemoveRelationErrorEvent(T a_source) : base(a_source) { }
	}
}
