/*
 * Entity holding one Unit reference, given to the constructor or replaced later through SetUnit.
 */
namespace Hierarchy.DomainModel
{
    public class Profile2Unit : BaseDomainObject
    {
        public Profile2Unit()
        {
        }

        public Profile2Unit(Unit a_unit)
        {
            Unit = a_unit;
        }

        public virtual Unit Unit { get; protected set; }

        public virtual void SetUnit(Unit a_unit)
        {
            Unit = a_unit;
        }
    }
}
