namespace HierarchyToApplicationIntegration.DomainModel.IRepositories
{
    /// <summary>
    /// Defines what the IProfileRepository need to be able to do with regards to Profile
    /// object.
    /// </summary>
    public interface IProfileRepository
    {
        /// <summary>
        /// Delete profile bindings to unit
        /// </summary>
        void DeleteProfileBindings(int a_applicationId);
    }
}
