/*
 * Declares fetching a T by hierarchy id and slave unit id.
 */
namespace HierarchyTree.DomainModel.IRepositories
{
    public interface IRelationRepository
    {
        T FindByParameters<T>(int a_hierarchyId, int a_slaveUnitId);
    }
}
