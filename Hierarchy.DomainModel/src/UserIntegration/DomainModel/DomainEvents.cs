/*
 * Holds one shared DomainEvent, SearchError, created once and never replaced.
 */
using DomainModelEvents;

namespace UserIntegration.DomainModel
{
    public static class DomainEvents
    {
        public static readonly DomainEvent SearchError = new DomainEvent();

    }
}
