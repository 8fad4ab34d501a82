/*
 * Declares the query contracts for hierarchies, persons, relations, units and unit types in one
 * namespace. Many finders pair nullable filter, paging and sort values with an out count, so a
 * caller gets a list and a number in one call. The generic finders use T only in the return type,
 * so callers must name T explicitly because it cannot be inferred from the arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Hierarchy.DomainModel;
using Hierarchy.DomainModel.IRepositories;

namespace Hierarchy.DomainModel
{
	/// <summary>
	/// IHierarchy
	/// </summary>
	public interface IHierarchyRepository
	{
		/// <summary>
		/// Nullable filters and paging values let callers pass null for any of them; how null is
		/// treated is left to each implementation.
		/// </summary>
		IList<T> FindByParameters<T>(
			string a_name,
			bool? a_published,
			bool? a_activated,
			int? a_start,
			int? a_records,
			string a_strSortBy,
			bool? a_bAscending,
			out int a_totalCount);

		/// <summary>
		/// Filterless overload that still reports a count through a_totalCount.
		/// </summary>
		IList<T> FindByParameters<T>(out int a_totalCount);

		/// <summary>
		/// Adds two untyped ICollection arguments, so the element types of a_without and a_with are
		/// not checked at compile time.
		/// </summary>
		IList<T> FindByParameters<T>(
		 string a_name,
		 bool? a_published,
		 bool? a_activated,
		 int? a_start,
		 int? a_records,
		 string a_strSortBy,
		 bool? a_bAscending,
		 out int a_totalCount,
		 ICollection a_without,
		 ICollection a_with);

		T FindByName<T>(string a_name);

		IList<T> FindSubhierarchies<T>(int a_hierarchyId);

	}
}
namespace Hierarchy.DomainModel
{
    public interface IPersonRepository
    {
        IList<Person> FindByParameters(
            object a_id,
            string a_firstName,
            string a_lastName,
            string a_primaryId,
            int? a_notHierarchyId,
            int? a_notWorkPlaceHierarchyId,
            int? a_inHierarchyWorkPlaceID,
            int? a_inSlaveUnitWorkPlaceID,
            int? a_start,
            int? a_records,
            string a_strSortBy,
            bool? a_bAscending,
            out int a_totalCount);

        /// <summary>
        /// Matches the FindByParameters overload above with a_login inserted second; a_id is typed
        /// object in both.
        /// </summary>
        IList<Person> FindByParametersWithLogin(
           object a_id,
           string a_login,
           string a_firstName,
           string a_lastName,
           string a_primaryId,
           int? a_notHierarchyId,
           int? a_notWorkPlaceHierarchyId,
           int? a_inHierarchyWorkPlaceID,
           int? a_inSlaveUnitWorkPlaceID,
           int? a_start,
           int? a_records,
           string a_strSortBy,
           bool? a_bAscending,
           out int a_totalCount);
        IList<Person> FindByParameters(out int a_totalCount);
        Person GetPerson(string a_accountLogin);
        IList<Person> FindInSubunits(int a_hierarchyWorkPlaceID, string a_slavePathToSearch);
        Person GetByName(string a_name);

        Person GetAccountByPrimaryId(string a_userIdent);

        Person GetAccountBySecondaryId(string a_secondaryId);

    }
}
namespace Hierarchy.DomainModel
{
    public interface IRelationRepository
    {
        /// <summary>
        /// Overload resolution: FindByParameters&lt;R&gt;(1, 2) binds here through the optional
        /// bool?, while (1, 2, 3) binds to the next overload because an int cannot convert to
        /// bool?.
        /// </summary>
        T FindByParameters<T>(int a_hierarchyId, int a_slaveUnitId, bool? a_withSubhierarchy = null);

        T FindByParameters<T>(int a_hierarchy, int? a_master, int a_slave);

        IEnumerable<T> FindByParameters<T>(out int a_nCount);

        IEnumerable<T> FindByParameters<T>(int a_unit_id);

        IEnumerable<T> FindMasterByParameters<T>(int a_unit_id);

        IEnumerable<T> FindSlaveByParameters<T>(int a_unit_id);

        bool DeleteByHierarchy<T>(int a_hierarchyId);

        /// <summary>
        /// Takes the caller's NHibernate ISession as an argument, which ties this contract to
        /// NHibernate unlike the other methods here.
        /// </summary>
        void UpdatePath<T>(int a_slaveId, int a_hierarchyId, NHibernate.ISession a_session);
    }
}
namespace Hierarchy.DomainModel
{
    /// <summary>
    /// Inherits Store from IRepository&lt;Unit&gt;, so Unit must implement IValidatable to satisfy
    /// that constraint.
    /// </summary>
    public interface IUnitRepository : IRepository<Unit>
    {
        IList<Unit> FindByParameters(
              int? a_excludedID,
                   string a_name,
                   string a_primayId,
                   string a_secondaryId,
                   Guid? a_uniqeeId,
                   string a_city,
                   string a_street,
                   Guid? a_type,
                   bool? a_active,
                   bool? a_publish,
                   int? a_notHierarchyId,
                   bool? a_isInHierarchy,
                   int? a_start,
                   int? a_records,
                   string a_strSortBy,
                   bool? a_bAscending,
                   out int a_totalCount);

        IList<Unit> FindByParameters(out int a_totalCount);

        /// <summary>
        /// Takes the same parameter list as FindByParameters except that the first value is
        /// a_masterID rather than a_excludedID.
        /// </summary>
        IList<Unit> FindSlavesByParameters(
                   int? a_masterID,
                   string a_name,
                   string a_primayId,
                   string a_secondaryId,
                   Guid? a_uniqeeId,
                   string a_city,
                   string a_street,
                   Guid? a_type,
                   bool? a_active,
                   bool? a_publish,
                   int? a_notHierarchyId,
                   bool? a_isInHierarchy,
                   int? a_start,
                   int? a_records,
                   string a_strSortBy,
                   bool? a_bAscending,
                   out int a_totalCount);
    }
}
namespace Hierarchy.DomainModel
{
    /// <summary>
    /// Inherits Store through IRepository&lt;UnitType&gt;, which requires UnitType to be
    /// IValidatable.
    /// </summary>
    public interface IUnitTypeRepository : IRepository<UnitType>
    {
        IList<UnitType> FindByParameters(
           object a_id,
            string a_name,
            string a_symbol,
            bool? a_published,
            int? a_start,
            int? a_records,
            string a_strSortBy,
            bool? a_bAscending,
            out int totalCount);

        IList<UnitType> FindByParameters(out int totalCount);
    }
}
