namespace Hierarchy.DomainModel.Versions
{
    using History.DomainModel;

    /// <summary>
    /// Person relation version declaration
    /// </summary>
    public class PersonRelationVersion : VersionObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PersonRelationVersion"/> class.
        /// </summary>
        public PersonRelationVersion()
        {
        }
    }
}
