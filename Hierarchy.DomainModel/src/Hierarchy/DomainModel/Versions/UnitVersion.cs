namespace Hierarchy.DomainModel.Versions
{
    using History.DomainModel;

    /// <summary>
    /// Unit version declaration
    /// </summary>
    public class UnitVersion : VersionObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnitVersion"/> class.
        /// </summary>
        public UnitVersion(){
        }
    }
}
