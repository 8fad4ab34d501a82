/*
 * Keeps only a unit hierarchy's id, leaving it null rather than 0 when no hierarchy is given.
 */
namespace ProfileToHierarchy.ServiceLayer.DataTransfer
{
    using Vip.DomainModel.ProfileToUnit;

    public class UnitHierarchyDT
    {
        public int? Id { get; set; }

        public UnitHierarchyDT(UnitHierarchy a_hierachy)
        {
            this.Id = (a_hierachy != null) ? a_hierachy.Id : (int?)null;
        }
    }
}
