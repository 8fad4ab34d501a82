/*
 * Holds the state of a hierarchy page that the navigator stores through IPersistedState. This
 * covers grid and tree selection, panel and button visibility, the edited hierarchy id, and paging
 * and sorting settings. The only non-default starting values are Activated and Published at "-1",
 * EditButtonsVisible at true and CurrentPage at 1. The other members start at null, false or 0.
 */
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyBase
{
    public class StateItemHierarchy : IPersistedState
    {
        /// <summary>
        /// Gets or sets the grid selected item.
        /// </summary>
        /// <value>The grid selected item.</value>
        public string GridSelectedItem { get; set; }

        /// <summary>
        /// Gets or sets name of control.
        /// </summary>
        /// <value>Name of control.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether result panel is visible.
        /// </summary>
        /// <value><c>true</c> if [result panel visible]; otherwise, <c>false</c>.</value>
        public bool ResultPanelVisible { get; set; }

        /// <summary>
        /// Starts as the string "-1", not null; Published below does the same.
        /// </summary>
        public string Activated { get; set; } = "-1";

        public string Published { get; set; } = "-1";

        /// <summary>
        /// Edit buttons start visible unless a restored state sets this to false.
        /// </summary>
        public bool EditButtonsVisible { get; set; } = true;
          
        /// <summary>
        /// Gets or sets the tree selected item.
        /// </summary>
        /// <value>The tree selected item.</value>
        public string TreeSelectedItem { get; set; }

        /// <summary>
        /// Gets or sets the edited hierarchies id.
        /// </summary>
        /// <value>The edited hierarchy id.</value>
        public int EditedHierarchyID { get; set; }

        /// <summary>
        /// The backing field starts at 1, so a fresh state points at the first page. Null can still
        /// be assigned through CurrentPage.
        /// </summary>
        private int? m_currentPage = 1;
        public int? CurrentPage
        {
            get { return m_currentPage; }
            set { m_currentPage = value; }
        }

        public string SortByField { get; set; }

        /// <summary>
        /// Null means no sort direction has been stored.
        /// </summary>
        public bool? IsSortingAscending { get; set; }

        /// <summary>
        /// Null means no page size has been stored.
        /// </summary>
        public int? RecordPerPage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether 
        /// [choose hierarchy panel is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if [choose hierarchy panel visible]; otherwise, <c>false</c>.
        /// </value>
        public bool ChooseHierarchyVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether 
        /// [add subhierarchy panel visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if [add subhierarchy panel is visible]; otherwise, <c>false</c>.
        /// </value>
        public bool AddSubhierarchyVisible { get; set; }

        public string TreeSelectionPath { get; set; }
    }
}
