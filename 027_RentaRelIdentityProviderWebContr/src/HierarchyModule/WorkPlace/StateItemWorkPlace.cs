using RentaRel.Framework.Web.Core.Navigation;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.WorkPlace
{
    /// <summary>
    /// Informacje o stanie workplace wyszukiwania hierarchii.
    /// </summary>
    public class StateItemWorkPlace : QueryNavigator.IPersistedState 
    {
        /// <summary>
        /// Identyfikator edytowanej osoby
        /// </summary>
        public int EditedPersonID { get; set; }

        /// <summary>
        /// Identyfikator edytowanej jednostki
        /// </summary>
        public int EditedHieratchyID { get; set; }
    }
}
