/*
 * Declares saving a modification record for an entity type, id and Operation, and reading the
 * VersionObject entries modified since a given time.
 */
using History.DomainModel;
using System;
using System.Collections.Generic;

namespace History.ServiceLayer.Interface
{
    public interface IVersionService
    {
        void SaveModificationHistory(Type a_entityType, object a_entityId, Operation a_operation);
        /// <summary>
        /// T must have a public parameterless constructor because of the new() constraint.
        /// </summary>
        IEnumerable<VersionObject> GetModifiedObjects<T>(DateTime a_dateTime) where T : new();
    }
}
