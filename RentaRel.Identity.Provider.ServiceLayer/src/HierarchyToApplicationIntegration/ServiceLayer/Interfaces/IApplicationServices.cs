/*
 * Declares application lookups by id, a filtered, paged and sorted search, conversion of
 * ApplicationDT items into a DataTable, and linking an application to a person hierarchy and a
 * unit hierarchy.
 */
using System.Collections.Generic;
using System.Data;
using HierarchyToApplicationIntegration.ServiceLayer.DataTransfer;

namespace HierarchyToApplicationIntegration.ServiceLayer.Interfaces
{
    public interface IApplicationServices
    {
        ApplicationDT GetById(int a_id);
        ApplicationDT GetById_WCF(int a_id);
        /// <summary>
        /// a_start and a_records are plain ints here, so paging cannot be omitted. The int array
        /// restricts the search to a set of application ids.
        /// </summary>
        IEnumerable<ApplicationDT> Find(string a_name, bool? a_active, int a_start, int a_records, string a_strSortBy, bool? a_bAscending, int[] a_filterByApps, out int a_totalCount);
        DataTable GetDataTableApplication(IEnumerable<ApplicationDT> a_applications);
        /// <summary>
        /// Both hierarchy ids are nullable, so either link can be passed without a value.
        /// </summary>
        void SetHierarchy(int a_applicationID, int? a_personHierarchyID, int? a_unitHierarchyID);
    }
}
