/*
 * Event object whose EventSource is a UnitHierarchy, plus a superior Unit and another
 * UnitHierarchy exposed as settable properties.
 */
namespace Hierarchy.DomainModel.Events.UnitHierarchyEvents
{
	/// <summary>
	/// Set superior of instance of UnitHierarchy
	/// </summary>
	public class UnitHierarchySetSuperiorEvent : BaseEvent<UnitHierarchy>
	{
		/// <summary>
		/// Argument order is source, superior, hierarchy, unlike UnitSetSuperiorEvent's source,
		/// hierarchy, superior.
		/// </summary>
		public UnitHierarchySetSuperiorEvent(UnitHierarchy a_source, Unit a_superior ,UnitHierarchy a_hierarchy) : base(a_source)
		{
			Superior = a_superior;
			Hierarchy = a_hierarchy;
		}
		public UnitHierarchy Hierarchy { get; set; }
		public Unit Superior { get; set; }
	}
}
