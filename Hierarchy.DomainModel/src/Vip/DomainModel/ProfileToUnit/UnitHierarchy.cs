/*
 * Unit hierarchy identified only by a nullable Id, null until assigned.
 */
namespace Vip.DomainModel.ProfileToUnit
{
    public class UnitHierarchy
    {
        public virtual int? Id { get; protected set; }

        public UnitHierarchy()
        { }
    }
}
