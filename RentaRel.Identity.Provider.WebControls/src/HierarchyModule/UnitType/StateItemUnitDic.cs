/*
 * Holds the settings of a unit-type list view that can be persisted, such as the page, page size,
 * sort, selected grid item, name and symbol filters, and whether the result panel is shown. A new
 * instance starts on page 1.
 */
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.UnitType
{
    public class StateItemUnitDic : IPersistedState
    {
        #region Persisted properties

        public int? CurrentPage { get; set; }

        public string GridSelectedItem { get; set; }

        public string Name { get; set; }

        public bool ResultPanelVisible { get; set; }

        public string Symbol { get; set; }

        public int? RecordPerPage { get; set; }
        public string SortByField { get; set; }
        public bool? IsSortingAscending { get; set; }

        #endregion

        public StateItemUnitDic()
        {
            CurrentPage = 1;
        }
    }
}
