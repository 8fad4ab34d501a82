namespace Hierarchy.DomainModel.Events.HierarchyEvents
{
	/// <summary>
	/// Event throws when hierarchy chooses unit
	/// </summary>
	public class HierarchyChooseUnitEvent<T> : BaseExceptionEvent<T>
	{
		/// <summary>
		/// Thrown as an exception when a unit is chosen for a hierarchy.
		/// </summary>
		public HierarchyChooseUnitEvent(T a_source) : base(a_source) { }
	}
}
