/*
 * Keeps only a unit's id, using 0 when no unit is given.
 */
namespace ProfileToHierarchy.ServiceLayer.DataTransfer
{
    using Vip.DomainModel.ProfileToUnit;

    public class UnitDT
    {
        public int Id { get; set; }

        public UnitDT(Unit a_unit)
        {
            this.Id = a_unit != null ? a_unit.Id : 0;
        }
    }
}
