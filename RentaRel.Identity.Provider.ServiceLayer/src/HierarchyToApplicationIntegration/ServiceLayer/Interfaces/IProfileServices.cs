/*
 * Declares a single operation that deletes the profile bindings of an application, identified by
 * id.
 */
namespace HierarchyToApplicationIntegration.ServiceLayer.Interfaces
{
    public interface IProfileServices
    {
        void DeleteProfileBindings(int a_applicationId);
    }
}
