namespace Hierarchy.DomainModel.Versions
{
    using History.DomainModel;

    /// <summary>
    /// Person hierarchy version declaration
    /// </summary>
    public class PersonHierarchyVersion : VersionObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PersonHierarchyVersion"/> class.
        /// </summary>
        public PersonHierarchyVersion()
        {
        }
    }
}
