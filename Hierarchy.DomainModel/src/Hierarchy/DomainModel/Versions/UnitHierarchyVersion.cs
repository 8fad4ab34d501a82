namespace Hierarchy.DomainModel.Versions
{
    using History.DomainModel;

    /// <summary>
    /// Unit hierarchy version declaration
    /// </summary>
    public class UnitHierarchyVersion : VersionObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnitHierarchyVersion"/> class.
        /// </summary>
        public UnitHierarchyVersion()
        {
        }
    }
}
