using History.ServiceLayer.Versions;

namespace Hierarchy.ServiceLayer.Interfaces
{
    /// <summary>
    /// Links between unit hierarchies (a hierarchy nested under a unit of another), published to the feed as versions.
    /// </summary>
    public interface IUnitHierarchyRelationServices : IVersionProvider
    {
    }
}
