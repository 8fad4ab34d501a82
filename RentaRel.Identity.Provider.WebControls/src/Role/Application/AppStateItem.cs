/*
 * Holds one control's persisted list state: a name, result-panel visibility, current page, page
 * size, selected grid item, sort field and direction; nullable members can hold no value.
 */
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;

namespace RentaRel.Identity.Provider.WebControls.Role.Application
{
    public class AppStateItem:IPersistedState
    {
        public string Name { get; set; }

        public bool ResultPanelVisible { get; set; }

        public int? CurrentPageList { get; set; }

        public int? RecordPerPage { get; set; }

        public string GridSelectedItem { get; set; }

        public string SortByField { get; set; }

        public bool? IsSortingAscending { get; set; }
    }
}
