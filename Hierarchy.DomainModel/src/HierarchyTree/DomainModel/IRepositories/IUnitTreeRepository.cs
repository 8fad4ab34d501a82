/*
 * Declares finding one Unit from a nullable id, a primary id string and a nullable Guid.
 */
using System;

namespace HierarchyTree.DomainModel.IRepositories
{
    public interface IUnitTreeRepository
    {
       Unit FindByParameters(int? a_id, string a_primaryId, Guid? a_uniqueId);
    }
}
