/*
 * Copies an application's id, name and active flag into a transfer object, optionally adding
 * converted person and unit hierarchy DTOs.
 */
using HierarchyToApplicationIntegration.DomainModel;

namespace HierarchyToApplicationIntegration.ServiceLayer.DataTransfer
{
    /// <summary>
    /// Data transfer object class for the Application
    /// </summary>
    public class ApplicationDT
    {
        /// <summary>
        /// Active and Name have private setters, so only the constructors fill them.
        /// </summary>
        public bool Active { get; private set; }

        public int Id { get; set; }

        public string Name { get; private set; }

        public HierarchyDT PersonHierarchy { get; set; }

        public HierarchyDT UnitHierarchy { get; set; }

        /// <summary>
        /// Leaves Id at zero, Active false and every reference property null.
        /// </summary>
        public ApplicationDT()
        {
        }

        public ApplicationDT(HierarchyToApplicationIntegration.DomainModel.Application a_application)
        {
            this.Id = a_application.Id;
            this.Name = a_application.Name;
            this.Active = a_application.Active;
        }

        /// <summary>
        /// Chains to the single-argument constructor first; a null hierarchy argument leaves the
        /// matching property null.
        /// </summary>
        public ApplicationDT(HierarchyToApplicationIntegration.DomainModel.Application a_application, Hierarchy<Person> a_personHierarchy, Hierarchy<Unit> a_unitHierarchy) : this(a_application)
        {
            if (a_unitHierarchy != null)
            {
                this.UnitHierarchy = HierarchyDT.CreateInstance(a_unitHierarchy);
            }

            if (a_personHierarchy != null)
            {
                this.PersonHierarchy = HierarchyDT.CreateInstance(a_personHierarchy);
            }
        }
    }
}
