/*
 * Declares the person service. It covers lookups by id or login, filtered and paged searches,
 * work-place assignment of a person to a unit within a hierarchy, account creation, and version
 * syndication through IVersionProvider. Some operations have a _WCF-suffixed twin with a narrower
 * signature.
 */
using System.Collections.Generic;
using System.Data;
using History.ServiceLayer.Versions;
using Hierarchy.DomainModel;

namespace Hierarchy.ServiceLayer
{
    public interface IPersonServices : IVersionProvider
    {
        PersonDT GetPersonById(int a_id);
        IEnumerable<Person> GetAllPersons(out int a_totalCount);
        /// <summary>
        /// The two "not" hierarchy ids are nullable, so each exclusion filter can be omitted.
        /// GetPersonByParametersWithLogin has the same parameters, with a login string in front.
        /// </summary>
        IEnumerable<PersonDT> GetPersonByParameters(string a_firstName, string a_lastName, string a_primaryId, int? a_notHierarchyId, int? a_notWorkPlaceHierarchyId, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount);
        IEnumerable<PersonDT> GetPersonByParametersWithLogin(string a_login, string a_firstName, string a_lastName, string a_primaryId, int? a_notHierarchyId, int? a_notWorkPlaceHierarchyId, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount);

        DataTable GetDataTablePerson(IEnumerable<PersonDT> a_person);

        /// <summary>
        /// SetWorkPlace and RemoveWorkPlace take the same three ids in the same order: person,
        /// hierarchy, slave unit.
        /// </summary>
        void SetWorkPlace(int a_personID, int a_hierarchyID, int a_slaveUnitID);
        UnitDT GetWorkplace(string a_accountLogin, int a_hierarchy);
        UnitDT GetWorkplace_WCF(string a_accountLogin, int a_hierarchy);

        void RemoveWorkPlace(int a_personID, int a_hierarchyID, int a_slaveUnitID);

        /// <summary>
        /// In this paged variant a_start and a_records are non-nullable. The _WCF variant below
        /// drops paging, sorting and the count entirely.
        /// </summary>
        IEnumerable<PersonDT> GetPersonForWorkPlace(int a_hierarchyID, int a_selectedSlaveUnitID, int a_start, int a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount);

        IEnumerable<PersonDT> GetPersonForWorkPlace_WCF(int a_hierarchyID, int a_selectedSlaveUnitID);

        /// <summary>
        /// This returns a domain Person, unlike the lookups, which return PersonDT.
        /// </summary>
        Person CreateNewAccount(string a_name, string a_surname, string a_firstName, string a_primaryId);
        PersonDT GetPerson(string a_accountLogin);
    }
}
