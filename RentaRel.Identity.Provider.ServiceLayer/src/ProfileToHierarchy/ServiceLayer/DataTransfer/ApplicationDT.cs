/*
 * Copies an application's id and name and wraps its unit hierarchy. UnitHierarchy is therefore
 * never null, and only its Id is null when the application has no hierarchy.
 */
namespace ProfileToHierarchy.ServiceLayer.DataTransfer
{
    using Vip.DomainModel.Application;

    public class ApplicationDT
    {
        public ApplicationDT(Vip.DomainModel.Application.Application a_application)
        {
            Id = a_application.Id;
            Name = a_application.Name;
            UnitHierarchy = new UnitHierarchyDT(a_application.UnitHierarchy);
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public UnitHierarchyDT UnitHierarchy { get; set; }
    }
}
