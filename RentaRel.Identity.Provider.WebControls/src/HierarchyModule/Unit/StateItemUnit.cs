/*
 * Holds the filter, paging, sorting and grid-selection values of the organisational unit list,
 * exposed through the IPersistedState contract so the list state can be kept and restored. All
 * members are plain auto-properties. Only the constructor adds behaviour: it sets starting values
 * so that a new state has defined selections and a first page.
 */
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.Unit
{
    /// <summary>
    /// Przechowuje stan jednostki organizacyjnej
    /// </summary>
    public class StateItemUnit : IPersistedState
    {

        public string ActiveSelectedValue { get; set; }

        public string City { get; set; }

        public int? CurrentPage { get; set; }

        public string GridSelectedItem { get; set; }

        public string Ident { get; set; }

        public string IdentSecond { get; set; }

        public string Name { get; set; }

        public string PublishedSelectedValue { get; set; }

        public int? RecordPerPage { get; set; }

        public bool ResultPanelVisible { get; set; }

        public string Street { get; set; }

        public string TypeSelectedValue { get; set; }

        public string SortByField { get; set; }

        public bool? IsSortingAscending { get; set; }

        /// <summary>
        /// The three selection values start as "-1" and CurrentPage starts at 1. RecordPerPage,
        /// IsSortingAscending and all other strings stay null until set.
        /// </summary>
        public StateItemUnit()
        {
            TypeSelectedValue = "-1";

            ActiveSelectedValue = "-1";

            PublishedSelectedValue = "-1";

            CurrentPage = 1;
        }
    }
}
