namespace Hierarchy.DomainModel.IRepositories
{
    /// <summary>
    /// Generic repositories interface
    /// </summary>
    /// <typeparam name="T">Generic type.</typeparam>
    public interface IRepository<T> where T : IValidatable
    {
        /// <summary>
        /// The constraint T : IValidatable lets an implementation call Validate before storing.
        /// </summary>
        void Store(T newObject);
    }
}
