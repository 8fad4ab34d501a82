/*
 * Five repository classes for person hierarchies, persons, profile-to-unit links, relations and
 * unit hierarchies. Each implements its interface with methods that throw NotImplementedException
 * at once, without reading any argument. Because every method throws before returning, the out
 * count parameters are never assigned, which C# allows since no normal return path exists.
 * FeedProvider.Initialize binds these classes to the repository interfaces, so any service call
 * that reaches one of them ends in that exception instead of data access.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Hierarchy.DomainModel;
using Hierarchy.DomainModel.IRepositories;
using NHibernate;

namespace Hierarchy.ServiceLayer.Versions.MockRepositories
{
    /// <summary>
    /// Bound to IHierarchyRepository in FeedProvider.Initialize. UnitHierarchyMockRepository below
    /// implements the same interface, but there it is bound only to IUnitHierarchyRepository.
    /// </summary>
    public class PersonHierarchyMockRepository : IHierarchyRepository
    {
        public IList<T> FindByParameters<T>(string a_name, bool? a_published, bool? a_activated, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
        {
            throw new NotImplementedException();
        }

        public IList<T> FindByParameters<T>(out int a_totalCount)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Same as the first overload plus two ICollection arguments; it throws as well, so neither
        /// collection is enumerated.
        /// </summary>
        public IList<T> FindByParameters<T>(string a_name, bool? a_published, bool? a_activated, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount, ICollection a_without, ICollection a_with)
        {
            throw new NotImplementedException();
        }

        public T FindByName<T>(string a_name)
        {
            throw new NotImplementedException();
        }

        public IList<T> FindSubhierarchies<T>(int a_hierarchyId)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Bound to IPersonRepository. Of its eight members, the four Get methods return a single
    /// Person and the other four return lists, but every one throws NotImplementedException.
    /// </summary>
    public class PersonMockRepository : IPersonRepository
    {
        public IList<Person> FindByParameters(out int a_totalCount)
        {
            throw new NotImplementedException();
        }

        public IList<Person> FindByParameters(object a_id, string a_firstName, string a_lastName, string a_primaryId, int? a_notHierarchyId, int? a_notWorkPlaceHierarchyId, int? a_inHierarchyWorkPlaceID, int? a_inSlaveUnitWorkPlaceID, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
        {
            throw new NotImplementedException();
        }

        public IList<Person> FindByParametersWithLogin(object a_id, string a_login, string a_firstName, string a_lastName, string a_primaryId, int? a_notHierarchyId, int? a_notWorkPlaceHierarchyId, int? a_inHierarchyWorkPlaceID, int? a_inSlaveUnitWorkPlaceID, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
        {
            throw new NotImplementedException();
        }

        public Person GetPerson(string a_accountLogin)
        {
            throw new NotImplementedException();
        }

        public IList<Person> FindInSubunits(int a_hierarchyWorkPlaceID, string a_slavePathToSearch)
        {
            throw new NotImplementedException();
        }

        public Person GetByName(string a_name)
        {
            throw new NotImplementedException();
        }

        public Person GetAccountByPrimaryId(string a_userIdent)
        {
            throw new NotImplementedException();
        }

        public Person GetAccountBySecondaryId(string a_secondaryId)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Bound to IProfile2UnitRepository; its single method takes an int a_unit and throws.
    /// </summary>
    public class Profile2UnitMockRepository : IProfile2UnitRepository
    {
        public IList<Profile2Unit> FindByParameters(int a_unit)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Bound to IRelationRepository. All eight members throw, including DeleteByHierarchy, so no
    /// bool result is ever returned.
    /// </summary>
    public class RelationMockRepository : IRelationRepository
    {
        public T FindByParameters<T>(int a_hierarchyId, int a_slaveUnitId, bool? a_withSubhierarchy)
        {
            throw new NotImplementedException();
        }

        public T FindByParameters<T>(int a_hierarchyId, int? a_masterId, int a_slaveId)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<T> FindByParameters<T>(out int a_nCount)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<T> FindByParameters<T>(int a_unit_id)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<T> FindMasterByParameters<T>(int a_unit_id)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<T> FindSlaveByParameters<T>(int a_unit_id)
        {
            throw new NotImplementedException();
        }

        public bool DeleteByHierarchy<T>(int a_hierarchyId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The only member in this file that takes an NHibernate ISession, which is why the
        /// NHibernate namespace is imported.
        /// </summary>
        public void UpdatePath<T>(int a_slaveId, int a_hierarchyId, ISession a_session)
        {
            throw new NotImplementedException();

        }
    }

    /// <summary>
    /// Its seven public methods implicitly implement members of both IUnitHierarchyRepository and
    /// IHierarchyRepository; FeedProvider binds it only to IUnitHierarchyRepository.
    /// </summary>
    public class UnitHierarchyMockRepository : IUnitHierarchyRepository, IHierarchyRepository
    {
        public IList<T> FindByParameters<T>(string a_name, bool? a_published, bool? a_activated, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
        {
            throw new NotImplementedException();
        }

        public IList<T> FindByParameters<T>(string a_name, bool? a_published, bool? a_activated, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount, ICollection a_without, ICollection a_with)
        {
            throw new NotImplementedException();
        }

        public T FindByName<T>(string a_name)
        {
            throw new NotImplementedException();
        }

        public IList<T> FindSubhierarchies<T>(int a_hierarchyId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Differs from the first FindByParameters here only by a Guid? a_uniqueId placed before
        /// the paging arguments.
        /// </summary>
        public IList<T> FindByParameters<T>(string a_name, bool? a_published, bool? a_activated, Guid? a_uniqueId, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
        {
            throw new NotImplementedException();
        }

        public IList<T> FindByParameters<T>(out int a_totalCount)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Takes a non-generic ArrayList; like every other member, it throws before using it.
        /// </summary>
        public IList<T> GetUnitsForMarkHierarchies<T>(int a_hierarchyId, ArrayList a_arrHierarchies)
        {
            throw new NotImplementedException();
        }
    }
}
