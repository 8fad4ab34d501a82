using HierarchyTree.ServiceLayer.DataTransfer;

namespace HierarchyTree.ServiceLayer.Interfaces
{
    /// <summary>
    /// Supplies data for the person hierarchy tree.
    /// </summary>
    public interface IPersonTreeServices
    {
        /// <summary>
        /// Vrací Datatransfer noho objektu hierarchie podle jeho Id.
        /// </summary>
        /// <param name="a_id">Id objektu.</param>
        /// <returns>DT.</returns>
        PersonHierarchyDT GetHierarchyById(int a_id);

        /// <summary>
        /// Vrací Datatransfer nového vnitřního objektu hierarchie.
        /// </summary>
        /// <param name="a_id">Id hierarchie.</param>
        /// <param name="a_item">Id vnitřniho objektu.</param>
        /// <returns>DT.</returns>
        PersonHierarchyItemDT GetHierarchyItem(int a_id, int a_item);
    }
}
