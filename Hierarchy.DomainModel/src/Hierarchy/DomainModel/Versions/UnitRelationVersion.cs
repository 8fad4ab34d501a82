namespace Hierarchy.DomainModel.Versions
{
    using History.DomainModel;

    /// <summary>
    /// Unit relation version declaration
    /// </summary>
    public class UnitRelationVersion : VersionObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnitRelationVersion"/> class.
        /// </summary>
        public UnitRelationVersion()
        {

        }
    }
}
