/*
 * Holds the profile search step's state between requests: the search criteria, the selected
 * account, and the grid's paging, sorting, selection and result-panel visibility.
 * ProfileSearch.SaveState fills it, and LoadState restores the controls from it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using RentaRel.Framework.Web.Core;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;

namespace RentaRel.Identity.Provider.WebControls.ProfileToHierarchy
{
    public class StateItemProfile : IPersistedState
    {
        public string Name { get; set; }
        public string ApplicationName { get; set; }
        public int? Account { get; set; }
        public DateTime? ActiveFrom { get; set; }
        public DateTime? ActiveTo { get; set; }
        public bool ResultPanelVisible { get; set; }

        /// <summary>
        /// ProfileSearch.LoadState restores this and GridCurrentPage only when they are greater
        /// than zero.
        /// </summary>
        public Int32? RecordPerPage
        {
            get;
            set;
        }

        public Int32? GridCurrentPage
        {
            get;
            set;
        }

        public string GridSelectedItem
        {
            get;
            set;
        }

        public string SortByField
        {
            get;
            set;
        }

        /// <summary>
        /// null means no sort direction was saved, and LoadState then keeps the grid's current
        /// order.
        /// </summary>
        public bool? IsSortingAscending
        {
            get;
            set;
        }
    }
}
