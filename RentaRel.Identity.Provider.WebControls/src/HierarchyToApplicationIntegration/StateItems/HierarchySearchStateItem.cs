/*
 * Holds the saved state of a hierarchy search page: activation filter, name, selected grid value,
 * paging, sort and result visibility. It implements IPersistedState so the values survive
 * navigation.
 */
using System;

using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;

namespace RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration.StateItems
{
    public class HierarchySearchStateItem : IPersistedState
    {
        public String Activated { get; set; }
        public String Name { get; set; }
        public String GridSelectedValue { get; set; }

        public Boolean ResultVisible { get; set; }
        /// <summary>
        /// Nullable members can tell "never saved" apart from a saved value.
        /// </summary>
        public Int32? CurrentPageList { get; set; }
        public Int32? RecordPerPage { get; set; }
        public String SortByField { get; set; }
        public Boolean? IsSortingAscending { get; set; }
    }
}
