/*
 * Holds the saved state of the application search page: filter, selected grid item, paging, sort
 * and result-panel visibility. It implements IPersistedState so the navigator can keep it between
 * pages.
 */
using System;

using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;

namespace RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration.StateItems
{
    public class ApplicationSearchStateItem : IPersistedState
    {
        /// <summary>
        /// Starts at "-1" rather than null, unlike the other string members.
        /// </summary>
        public String ActiveSelectedValue { get; set; } = "-1";
        public String GridSelectedItem { get; set; }
        public String Name { get; set; }
        public Int32? RecordPerPage { get; set; }
        public Boolean ResultPanelVisible { get; set; }
        public Int32? CurrentPageList { get; set; }
        public String SortByField { get; set; }
        public Boolean? IsSortingAscending { get; set; }
    }
}
