/*
 * Unit and unit type repository classes that FeedProvider.Initialize binds to IUnitRepository and
 * IUnitTypeRepository. Each also implements IRepository of its entity, and every member, including
 * Store, throws NotImplementedException.
 */
using System.Collections.Generic;
using System;
using Hierarchy.DomainModel;
using Hierarchy.DomainModel.IRepositories;


namespace Hierarchy.ServiceLayer.Versions.MockRepositories
{
    /// <summary>
    /// Four members, one of them Store. The long FindByParameters and FindSlavesByParameters
    /// signatures differ only in their first int? argument, a_excludedID versus a_masterID.
    /// </summary>
    public class UnitMockRepository : IUnitRepository, IRepository<Unit>
    {
        public void Store(Unit newObject)
        {
            throw new NotImplementedException();
        }

        public IList<Unit> FindByParameters(out int a_totalCount)
        {
            throw new NotImplementedException();
        }

        public IList<Unit> FindByParameters(int? a_excludedID, string a_name, string a_primayId, string a_secondaryId, Guid? a_uniqeeId, string a_city, string a_street, Guid? a_type, bool? a_active, bool? a_publish, int? a_notHierarchyId, bool? a_isInHierarchy, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
        {
            throw new NotImplementedException();
        }

        public IList<Unit> FindSlavesByParameters(int? a_masterID, string a_name, string a_primayId, string a_secondaryId, Guid? a_uniqeeId, string a_city, string a_street, Guid? a_type, bool? a_active, bool? a_publish, int? a_notHierarchyId, bool? a_isInHierarchy, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Three members, with Store declared last. Here the out parameter is named totalCount without
    /// the a_ prefix, and it stays unassigned because both finders throw.
    /// </summary>
    public class UnitTypeMockRepository : IUnitTypeRepository, IRepository<UnitType>
    {
        public IList<UnitType> FindByParameters(object a_id, string a_name, string a_symbol, bool? a_published, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int totalCount)
        {
            throw new NotImplementedException();
        }

        public IList<UnitType> FindByParameters(out int totalCount)
        {
            throw new NotImplementedException();
        }

        public void Store(UnitType newObject)
        {
            throw new NotImplementedException();
        }
    }
}
