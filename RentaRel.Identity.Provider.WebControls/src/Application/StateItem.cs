/*
 * Holds the application search criteria and result-grid position that ApplicationSearch saves and
 * restores between requests.
 */
#region

using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;

#endregion

namespace RentaRel.Identity.Provider.WebControls.Application
{
    public class StateItem : IPersistedState
    {
        #region Properties
        /// <summary>
        /// Defaults to "-1", the All option. "0" and "1" are the Yes and No options.
        /// </summary>
        public string ActiveSelectedValue { get; set; }

        public string GridSelectedItem { get; set; }

        public string ID { get; set; }

        public string Name { get; set; }

        public string PublishedSelectedValue { get; set; }

        /// <summary>
        /// Nullable paging and sort values. When restored, null, and for paging also zero or less,
        /// leaves the grid's own setting.
        /// </summary>
        public int? RecordPerPage { get; set; }

        public int? CurrentPageList { get; set; }

        public bool ResultPanelVisible { get; set; }

        public string SortByField { get; set; }

        public bool? IsSortingAscending { get; set; }

        #endregion

        /// <summary>
        /// inicjalizacja wartosci pol klasy StateItem.
        /// </summary>
        public StateItem()
        {
            ActiveSelectedValue = "-1";
            PublishedSelectedValue = "-1";
        }
    }
}
