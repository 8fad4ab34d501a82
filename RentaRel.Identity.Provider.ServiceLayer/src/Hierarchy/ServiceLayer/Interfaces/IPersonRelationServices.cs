/*
 * Declares reads of person relations as Relation<Person>: all of them with a count through an out
 * int, or one by hierarchy, optional master and slave id. Version syndication comes from
 * IVersionProvider.
 */
using System.Collections.Generic;
using History.ServiceLayer.Versions;
using Hierarchy.DomainModel;

namespace Hierarchy.ServiceLayer.Interfaces
{
    public interface IPersonRelationServices : IVersionProvider
    {
        IList<Relation<Person>> GetAllPersonRelations(out int a_nCount);
        Relation<Person> GetPersonRelationByParameters(int a_hierarchyId, int? a_masterID, int a_slaveId);
    }
}
