/*
 * Application that owns the roles active in it, an optional unit hierarchy, and activation,
 * publishing and audit fields. Roles change only through ActivateInApplication and
 * DeactivateInApplication and are exposed through a read-only wrapper over the live list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AuditListener;
using Vip.DomainModel.ProfileToUnit;
using Vip.DomainModel.Role;

namespace Vip.DomainModel.Application
{
    using Account = Account.Account;

    public class Application : IAuditEntity
    {
        readonly IList<Role.Role> _roles = new List<Role.Role>();
        readonly IList<Account> _accounts = new List<Account>();

        public virtual bool Active { get; protected set; }
        public virtual string Description { get; protected set; }
        public virtual int Id { get; protected set; }
        public virtual string Name { get; protected set; }
        public virtual bool Published { get; protected set; }

        /// <summary>
        /// Leaves UnitHierarchyList unset, so on an instance built this way the UnitHierarchy
        /// property throws until the list is assigned.
        /// </summary>
        protected Application() { }

        public Application(string a_name, string a_description)
        {
            Name = a_name;
            Description = a_description;
            UnitHierarchyList = new List<UnitHierarchy>();
        }

        public virtual void Rename(string a_name, string a_description)
        {
            Name = a_name;
            Description = a_description;
        }

        public virtual void Activate()
        {
            Active = true;
        }

        public virtual void Deactivate()
        {
            Active = false;
        }
        
        public virtual void Publish()
        {
            Published = true;
        }

        /// <summary>
        /// Backing list for a single hierarchy; after any use of the setter it holds exactly one
        /// entry.
        /// </summary>
        protected virtual IList<UnitHierarchy> UnitHierarchyList { get; set; }

        public virtual UnitHierarchy UnitHierarchy
        {
            get 
            {
                // An empty list means no hierarchy, so the getter returns null instead of
                // throwing.
                if (UnitHierarchyList.Count > 0)
                {
                    return UnitHierarchyList.First();
                }
                return null;
            }
            set
            {
                // Clearing first keeps at most one entry; assigning null stores a null item, which
                // the getter then returns as null.
                UnitHierarchyList.Clear();
                UnitHierarchyList.Add(value);
            }
        }

        public virtual ReadOnlyCollection<Account> Accounts { get { return new ReadOnlyCollection<Account>(_accounts); }
        }

        public virtual ReadOnlyCollection<Role.Role> Roles { get { return new ReadOnlyCollection<Role.Role>(_roles); }}

        public virtual void ActivateInApplication(Role.Role a_role)
        {
            // Duplicates are found by Id, while DeactivateInApplication removes by equality.
            if (_roles.Any(o => o.Id == a_role.Id) == false)
                _roles.Add(a_role);
        }

        public virtual void DeactivateInApplication(Role.Role a_role)
        {
            _roles.Remove(a_role);
        }

        public virtual int Creator { get; set; }
        public virtual System.DateTime? Created { get; set; }
        public virtual int Modifier { get; set; }
        public virtual System.DateTime? Modified { get; set; }
    }
}
