/*
 * Profile joining an account to an application, with a validity period, a set of roles and at most
 * one unit assignment in Profile2Unit. Roles sit in a private set exposed as a copied snapshot;
 * SetProfile2Unit creates or moves the unit link and takes the hierarchy from the profile's
 * application.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using History;
using Vip.DomainModel.Hierarchy;
using Vip.DomainModel.ProfileToUnit;
using Vip.DomainModel.Account;
using Application = Vip.DomainModel.Application.Application;
using System.Linq;
using AuditListener;

namespace Vip.DomainModel.Role
{
    public class Profile : IAuditEntity, IHistoryEntity
    {
        public virtual int Id { get; protected set; }
        public virtual string Name { get; protected set; }
        public virtual string Description { get; protected set; }
        public virtual DateTime ActiveFrom { get; protected set; }
        public virtual DateTime? ActiveTo { get; protected set; }
        public virtual ProfileType ProfileType { get; protected set; }
        public virtual Application.Application Application { get; protected set; }
        public virtual Account.Account Account { get; protected set; }

        readonly ISet<Role> _roles = new HashSet<Role>();
        /// <summary>
        /// Copies the set into a new list on each read, so the returned collection does not follow
        /// later changes.
        /// </summary>
        public virtual ReadOnlyCollection<Role> Roles { get { return new ReadOnlyCollection<Role>(new List<Role>(_roles)); } }

        public virtual ISet<Profile2Unit> Profile2Unit { get; protected set; }

        public virtual int Creator { get; set; }
        public virtual DateTime? Created { get; set; }
        public virtual int Modifier { get; set; }
        public virtual DateTime? Modified { get; set; }

        /// <summary>
        /// Chains to the parameterless constructor so Profile2Unit exists before the account and
        /// application are set.
        /// </summary>
        public Profile(Application.Application a_application, Account.Account a_account) : this()
        {
            Account = a_account;
            Application = a_application;
        }

        public Profile() 
        {
            Profile2Unit = new HashSet<Profile2Unit>();
        }

        public virtual void AddRole(Role a_role)
        {
            // Duplicates are found by Id, while RemoveRole relies on the set's own equality.
            if (_roles.Any(o => o.Id == a_role.Id) == false)
                _roles.Add(a_role);
        }

        public virtual void RemoveRole(Role a_role)
        {
            _roles.Remove(a_role);
        }

        public virtual bool SetProfile2Unit(Unit a_unit)
        {
            // Only the first link is reused, so the set normally holds one; with several, which
            // comes first is not defined for a HashSet.
            var profile2Unit = Profile2Unit.FirstOrDefault();
            if (profile2Unit != null)
            {
                profile2Unit.SetUnit(a_unit);
                // Application must be set, since its hierarchy is read on both paths; reassigning
                // it here makes an existing link follow the application's current hierarchy.
                profile2Unit.SetUnitHierarchy(Application.UnitHierarchy);
            }
            else
            {
                profile2Unit = new Profile2Unit(this, Application.UnitHierarchy, a_unit);
                Profile2Unit.Add(profile2Unit);
            }

            return true;
        }

        public virtual bool RemoveProfile2Unit()
        {
            var profile2Unit = Profile2Unit.FirstOrDefault();
            if (profile2Unit != null)
            {
                Profile2Unit.Remove(profile2Unit);
            }

            return true;
        }

        public virtual void Update(string a_name, string a_desc, DateTime a_activeFrom, DateTime? a_activeTo,
            ProfileType a_profileType)
        {
            Name = a_name;
            Description = a_desc;
            ActiveFrom = a_activeFrom;
            ActiveTo = a_activeTo;
            ProfileType = a_profileType;
        }
    }
}
