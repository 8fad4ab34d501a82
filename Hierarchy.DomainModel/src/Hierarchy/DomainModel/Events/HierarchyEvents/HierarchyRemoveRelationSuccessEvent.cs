namespace Hierarchy.DomainModel.Events.HierarchyEvents
{
	/// <summary>
	/// Event throws when hierarchy has succeeded in remove relation
	/// </summary>
	public class HierarchyRemoveRelationSuccessEvent<T> : BaseExceptionEvent<T>
	{
		/// <summary>
		/// Thrown as an exception when removing a relation from a hierarchy succeeds.
		/// </summary>
		public HierarchyRemoveRelationSuccessEvent(T a_source) : base(a_source) { }
	}
}
