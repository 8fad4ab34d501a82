using System.Collections.Generic;
using System.Data;
using HierarchyToApplicationIntegration.ServiceLayer.DataTransfer;

namespace HierarchyToApplicationIntegration.ServiceLayer.Interfaces
{
    /// <summary>
    /// Read-only view of hierarchies for the application integration.
    /// </summary>
    public interface IHierarchyServices<T> where T : DomainModel.HierarchyElement<T>
    {
        HierarchyDT GetHierarchyById(int a_id);

        /// <summary>
        /// Vrací seznam hierarchií osob v relaci 1x1
        /// která máji ApplicationId == a IsActivated == IsPublish == true
        /// </summary>
        IEnumerable<HierarchyDT> GetHierarchiesByParameters(string a_name, bool? a_activated, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount);

        /// <summary>
        /// Returns one item of the hierarchy given by a_id.
        /// </summary>
        HierarchyItemDT GetHierarchyItem(int a_id, int a_item);

        DataTable GetDataTableHierarchies(IEnumerable<HierarchyDT> a_relation);
    }
}
