/*
 * Has the same shape as a history item, plus an account ID and login. SetCreatorInfo and
 * SetObjectInfo each set a related group of values together. Neither method touches Id, AccountID
 * or AccountLogin, so those reach an instance only through their protected setters.
 */
using System;
using DomainModelEvents;
using History.DomainModel.Events;

namespace History.DomainModel
{
    public class JoinedHistoryItem
    {
        public virtual string Changes { get; protected set; }

        public virtual DateTime Created { get; protected set; }

        public virtual int Creator { get; protected set; }

        public virtual int Id { get; protected set; }

        public virtual int ObjectId { get; protected set; }

        public virtual string ObjectType { get; protected set; }

        public virtual int AccountID { get; protected set; }

        public virtual string AccountLogin { get; protected set; }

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
