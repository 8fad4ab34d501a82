/*
 * Groups the profile, hierarchy and unit of one profile-to-unit link. ProfileDT passes itself as
 * Profile, so the two objects reference each other.
 */
namespace ProfileToHierarchy.ServiceLayer.DataTransfer
{
    public class Profile2UnitDT
    {
        public virtual ProfileDT Profile { get; protected set; }

        public virtual UnitHierarchyDT UnitHierarchy { get; protected set; }

        public virtual UnitDT Unit { get; protected set; }


        public Profile2UnitDT(ProfileDT a_profile, UnitHierarchyDT a_hierarchy, UnitDT a_unit)
        {
            this.Profile = a_profile;
            this.Unit = a_unit;
            this.UnitHierarchy = a_hierarchy;
        }
    }
}
