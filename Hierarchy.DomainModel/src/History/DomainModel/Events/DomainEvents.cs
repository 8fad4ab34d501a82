/*
 * Holds three shared DomainEvent instances, each created once when the class is first used and
 * never replaced.
 */
using DomainModelEvents;

namespace History.DomainModel.Events
{
    public static class DomainEvents
    {
        public static readonly DomainEvent EmptyEntityType = new DomainEvent();
        public static readonly DomainEvent EmptyChanges = new DomainEvent();
        public static readonly DomainEvent ActionSuccess = new DomainEvent();
    }
}
