using System;
using DomainModelEvents;
using History.DomainModel.Events;

namespace History.DomainModel
{
    /// <summary>
    /// Records who changed which object and when, along with the change text. Setters are
    /// protected, so outside code sets creator data through SetCreatorInfo and object data through
    /// SetObjectInfo. Neither method sets Id.
    /// </summary>
    public class HistoryItem
    {
        public virtual string Changes { get; protected set; }

        public virtual DateTime Created { get; protected set; }

        public virtual int Creator { get; protected set; }

        public virtual int Id { get; protected set; }

        public virtual int ObjectId { get; protected set; }

        public virtual string ObjectType { get; protected set; }

        public virtual void SetCreatorInfo(int a_creator, DateTime a_created)
        {
            Creator = a_creator;
            Created = a_created;
        }

        public virtual void SetObjectInfo(int a_id, string a_type, string a_changes)
        {
            ObjectId = a_id;
            ObjectType = a_type;
            Changes = a_changes;
        }
    }
}
