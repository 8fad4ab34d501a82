/*
 * Link record tying a profile to one unit and to the unit hierarchy it was chosen in.
 * Profile.SetProfile2Unit either creates one or re-points an existing one through SetUnit and
 * SetUnitHierarchy, so the same instance can be kept when the unit changes.
 */
using Vip.DomainModel.Role;

namespace Vip.DomainModel.ProfileToUnit
{
    public class Profile2Unit
    {
        public virtual int Id { get; protected set; }
        public virtual Profile Profile { get; protected set; }
        public virtual UnitHierarchy UnitHierarchy { get; protected set; }
        public virtual Unit Unit { get; protected set; }

        public Profile2Unit()
        { }

        public Profile2Unit(Profile a_profile, UnitHierarchy a_hierarchy, Unit a_unit)
        {
            Profile = a_profile;
            UnitHierarchy = a_hierarchy;
            Unit = a_unit;
        }

        public virtual void SetUnitHierarchy(UnitHierarchy a_hierarchy)
        {
            UnitHierarchy = a_hierarchy;
        }

        public virtual void SetUnit(Unit a_unit)
        {
            Unit = a_unit;
        }

        public virtual void SetProfile(Profile a_profile)
        {
            Profile = a_profile;
        }
    }
}
