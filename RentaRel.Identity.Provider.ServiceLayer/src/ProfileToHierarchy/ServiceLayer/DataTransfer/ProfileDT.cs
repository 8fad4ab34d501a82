/*
 * Builds a flat view of a profile from its domain object, converting its account, application and
 * first unit link into their transfer objects.
 */
namespace ProfileToHierarchy.ServiceLayer.DataTransfer
{
    using System;
    using System.Linq;
    using Vip.DomainModel.Role;

    public class ProfileDT
    {
        public ProfileDT(Profile a_profile)
        {
            Id = a_profile.Id;
            Name = a_profile.Name;
            ActiveFrom = a_profile.ActiveFrom;
            ActiveTo = a_profile.ActiveTo;
            // A missing account or application stays null rather than becoming an empty object.
            Account = a_profile.Account != null ? new AccountDT(a_profile.Account) : null;
            Application = a_profile.Application != null ? new ApplicationDT(a_profile.Application) : null;

            // Only the first unit link is used. Profile2Unit is always set, with a null Unit when
            // there is no link and a null hierarchy when there is no application.
            var profile2UnitRel = a_profile.Profile2Unit.FirstOrDefault();
            Profile2Unit = new Profile2UnitDT(this, Application == null ? null : Application.UnitHierarchy, profile2UnitRel == null ? null : new UnitDT(profile2UnitRel.Unit));
        }

        public int Id { get; protected set; }

        public string Name { get; protected set; }

        public ApplicationDT Application { get; protected set; }

        public AccountDT Account { get; protected set; }

        public DateTime? ActiveFrom { get; protected set; }

        public DateTime? ActiveTo { get; protected set; }

        public Profile2UnitDT Profile2Unit { get; set; }
    }
}
