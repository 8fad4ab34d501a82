namespace Hierarchy.DomainModel.Versions
{
    using History.DomainModel;

    /// <summary>
    /// Unit type version declaration
    /// </summary>
    public class UnitTypeVersion : VersionObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnitTypeVersion"/> class.
        /// </summary>
        public UnitTypeVersion(){
        }
    }
}
