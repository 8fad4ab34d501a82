using System.Collections.Generic;

namespace HierarchyTree.DomainModel.Events
{
	/// <summary>
	/// List of DomainEvents
	/// </summary>
	public static class DomainEvents
    {
		/// <summary>
		/// SearchError Event
		/// </summary>
		public static readonly DomainModelEvents.DomainEvent SearchError = new DomainModelEvents.DomainEvent();

		/// <summary>
		/// HierarchyEmpty Event
		/// </summary>
		public static readonly DomainModelEvents.DomainEvent HierarchyEmpty = new DomainModelEvents.DomainEvent();

		/// <summary>
		/// TreeEmpty Event
		/// </summary>
		public static readonly DomainModelEvents.DomainEvent TreeEmpty = new DomainModelEvents.DomainEvent();

    }
}
