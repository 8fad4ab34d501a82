namespace Hierarchy.DomainModel.Versions
{
    using History.DomainModel;

    /// <summary>
    /// Unit hierarchy relation version declaration
    /// </summary>
    public class UnitHierarchyRelationVersion : VersionObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnitHierarchyRelationVersion"/> class.
        /// </summary>
        public UnitHierarchyRelationVersion()
        {
        }
    }
}
