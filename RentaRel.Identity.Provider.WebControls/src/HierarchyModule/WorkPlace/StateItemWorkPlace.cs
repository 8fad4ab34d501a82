using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.WorkPlace
{
    /// <summary>
    /// Informacje o stanie workplace wyszukiwania hierarchii.
    /// </summary>
    public class StateItemWorkPlace : IPersistedState 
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
