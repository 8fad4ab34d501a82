/*
 * A property bag implementing IPersistedState that holds search filters, grid selection, sort and
 * paging. The nullable members tell "not set" apart from values such as false or zero.
 */
using System;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;

namespace RentaRel.Identity.Provider.WebControls.UserIntegrationModule
{
    /// <summary>
    /// State of the event search screen kept between navigation steps.
    /// </summary>
    public class StateItem : IPersistedState
    {
        public string Identifier { get; set; }

        public string AccountName { get; set; }

        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public string GridSelectedItem { get; set; }

        public bool ResultPanelVisible { get; set; }

        public string SortByField { get; set; }

        /// <summary>
        /// Null means no direction was saved, which is distinct from descending (false).
        /// </summary>
        public bool? IsSortingAscending { get; set; }

        public int? RecordPerPage { get; set; }

        public int? CurrentPageList { get; set; }
    }
}
