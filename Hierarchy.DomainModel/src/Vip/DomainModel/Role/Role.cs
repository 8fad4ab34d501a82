/*
 * Role or group of roles: membership is kept as Group2Role links in Roles, where this role is the
 * Group, and IsGroup tells the kinds apart by the Type character.
 */
using System;
using System.Collections.Generic;
using AuditListener;

namespace Vip.DomainModel.Role
{
    public class Role : IAuditEntity
    {
        public virtual int Id { get; protected set; }
        public virtual string Name { get; protected set; }
        public virtual string Symbol { get; protected set; }
        public virtual string Description { get; protected set; }
        public virtual bool IsActive { get; protected set; }
        public virtual char Type { get; protected set; }

        public virtual IList<Group2Role> Roles { get; protected set; }
        public virtual IList<Group2Role> Groups { get; protected set; }
        public virtual IList<Application.Application> ActiveInApplications { get; protected set; }

        public virtual IList<Profile> RoleInProfiles { get; protected set; }

        public virtual int Creator { get; set; }
        public virtual DateTime? Created { get; set; }
        public virtual int Modifier { get; set; }
        public virtual DateTime? Modified { get; set; }

        /// <summary>
        /// Type is replaced only when a value is passed, so a call without it keeps the current
        /// type.
        /// </summary>
        public virtual void Update(string a_name, string a_symbol, string a_description, char? a_type = null)
        {
            Name = a_name;
            Symbol = a_symbol;
            Description = a_description;
            if (a_type != null)
            {
                Type = a_type.Value;
            }
        }

        public virtual void AddRole(Role a_role)
        {
            Group2Role o = new Group2Role(this, a_role);
            // Roles is never created in this class, so it must already be assigned; adding the
            // same role twice creates two links.
            Roles.Add(o);
        }

        public virtual void RemoveRole(Role a_role)
        {
            // Finds the index of the first link whose Role is this very instance; without a match
            // i ends equal to Count. With three links and a match at index 1, index 1 is removed;
            // with no match i stays at 3 and nothing is removed.
            int i = 0;
            foreach (var item in Roles)
            {
                if (item.Role == a_role)
                {
                    break;
                }
                i++;
            }
            if (i < Roles.Count)
            {
                Roles.RemoveAt(i);
            }
        }

        public virtual void Activate()
        {
            IsActive = true;
        }

        public virtual void Deactivate()
        {
            IsActive = false;
        }

        public virtual bool IsGroup()
        {
            return Type == Convert.ToChar(ROLE_TYPE.GROUP);
        }

        public Role() { }
    }
}
