/*
 * Holds the account search step's filter text, result panel visibility, and grid paging, selection
 * and sort settings as plain settable properties with no logic of its own.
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
    /// <summary>
    /// State saved for the account search step. Null paging or sort values leave the grid defaults
    /// in place.
    /// </summary>
    public class StateItemAccount : IPersistedState
    {
        /// <summary>
        /// The four filter strings are stored as set, and nothing here trims or checks them.
        /// </summary>
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string PrimaryId { get; set; }
        public string SecondaryId { get; set; }
        /// <summary>
        /// A plain bool, so an instance created without setting it reports the panel as hidden
        /// (false).
        /// </summary>
        public bool ResultPanelVisible { get; set; }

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
        /// Nullable, so it has three states: true, false, or null when no sort direction was saved.
        /// </summary>
        public bool? IsSortingAscending
        {
            get;
            set;
        }
    }
}
