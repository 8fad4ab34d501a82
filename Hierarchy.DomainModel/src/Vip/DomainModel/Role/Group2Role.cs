/*
 * Audited link stating that one role contains another: Group is the containing role and is fixed
 * by the constructor, while Role stays publicly settable. Role.AddRole creates these with itself
 * as Group.
 */
using System;
using AuditListener;

namespace Vip.DomainModel.Role
{
    public class Group2Role : IAuditEntity
    {
        public virtual int Id { get; protected set; }
        public virtual Role Role { get; set; }
        public virtual Role Group { get; protected set; }
        public virtual int Creator { get; set; }
        public virtual DateTime? Created { get; set; }
        public virtual int Modifier { get; set; }
        public virtual DateTime? Modified { get; set; }

        public Group2Role() { }

        public Group2Role(Role a_group, Role a_role)
        {
            Role = a_role;
            Group = a_group;
        }
    }
}
