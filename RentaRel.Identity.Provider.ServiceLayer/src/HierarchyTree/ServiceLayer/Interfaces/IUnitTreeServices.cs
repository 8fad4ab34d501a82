using System;
using HierarchyTree.ServiceLayer.DataTransfer;

namespace HierarchyTree.ServiceLayer.Interfaces
{
    /// <summary>
    /// Supplies data for the unit hierarchy tree.
    /// </summary>
    public interface IUnitTreeServices
    {
        /// <summary>
        /// Vrací Datatransfer noho objektu hierarchie podle jeho Id.
        /// </summary>
        /// <param name="a_id">Id objektu.</param>
        /// <returns>DT.</returns>
        HierarchyDT GetHierarchyById(int a_id);

        /// <summary>
        /// Vrací Datatransfer nového vnitřního objektu hierarchie.
        /// </summary>
        /// <param name="a_id">Id hierarchie.</param>
        /// <param name="a_item">Id vnitřniho objektu.</param>
        /// <param name="a_primaryId">id jednotky.</param>
        /// <param name="a_guid">Id typu jednotky.</param>
        /// <returns>DT.</returns>
        HierarchyItemDT GetHierarchyItem(int a_id, int? a_item, string a_primaryId, Guid? a_guid);
    }
}
