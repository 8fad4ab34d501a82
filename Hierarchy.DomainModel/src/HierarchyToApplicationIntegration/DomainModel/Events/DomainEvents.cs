/*
 * Holds four shared, read-only DomainEvent instances; being static readonly, each is created once
 * when the class is first used, and every caller sees that same object.
 */
using System.Collections.Generic;

namespace HierarchyToApplicationIntegration.DomainModel.Events
{
	/// <summary>
	/// List of DomainEvents
	/// </summary>
	public static class DomainEvents
    {
        public static readonly DomainModelEvents.DomainEvent SearchError = new DomainModelEvents.DomainEvent();
        public static readonly DomainModelEvents.DomainEvent ActionSuccess = new DomainModelEvents.DomainEvent();
        public static readonly DomainModelEvents.DomainEvent Error = new DomainModelEvents.DomainEvent();
        public static readonly DomainModelEvents.DomainEvent ChooseError = new DomainModelEvents.DomainEvent();
    }
}
