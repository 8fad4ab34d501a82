/*
 * Hosts the person-hierarchy workflow as a chain of steps inside one ControlNavigator. The
 * constructor creates the navigator and hooks its move and load events. CreateChildControls puts
 * the navigator in a single-cell table and registers four steps in order: the hierarchy search
 * list, hierarchy details, person search and parent item choice. The move handlers return the key
 * carried by the requested navigation argument, so each move goes where the caller asked. The load
 * handler turns on the new-hierarchy button each time the search step is loaded.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Hierarchy.DomainModel;
using RentaRel.Framework.Web.Core;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Navigation.QueryNavigator;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.Resources;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyPerson
{
    using Unit = System.Web.UI.WebControls.Unit;
    using UnitType = System.Web.UI.WebControls.UnitType;
    /// <summary>
    /// Navigation control for person hierarchies
    /// </summary>

    [ToolboxData("<{0}:NavigationControl runat=server></{0}:NavigationControl>")]
    public class HierarchyPersonNavigationControl : WebControl, INamingContainer, IPageNavigator
    {

        public HierarchyPersonNavigationControl()
        {
            _navigator = new ControlNavigator();
            // The handlers are attached in the constructor, so they are in place before
            // CreateChildControls adds any step.
            _navigator.MoveTo += Navigator_MoveTo;
            _navigator.MovePrev += Navigator_MovePrev;
            _navigator.LoadControl += Navigator_LoadControl;
        }

        void Navigator_LoadControl(object sender, ControlEventArgs e)
        {
            // The as-cast yields null for every other step type, and those steps load unchanged.
            HierarchyPersonSearch search = e.Control as HierarchyPersonSearch;
            if (search != null)
            {
                search.ShowNewHierarchyButton = true;
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Table table = new Table();
            table.ID = "navigationTableID";
            table.Width = Width;
            table.Width = new Unit(100, UnitType.Percentage);
            table.CellSpacing = 0;
            table.CellPadding = 0;
            TableRow tableRow = new TableRow();
            TableCell navigationCell = new TableCell();
            navigationCell.Width = new Unit(30, UnitType.Percentage);
            navigationCell.Controls.Add(_navigator);

            // repeate in one control if you want search results NOT to be saved when user escape
            _navigator.NavigateControls.Add(new VipNavigateControl<HierarchyPersonSearch>(PolishResources.HierarchyPersonListNavigator));
            // RemoveDataFromPrevPages is switched on between the Add calls, so the steps
            // registered after it are added with that setting on.
            _navigator.NavigateControls.Add(new VipNavigateControl<HierarchyPersonEdit>(PolishResources.HierarchyDetailsNavigator));
            _navigator.RemoveDataFromPrevPages = true;
            _navigator.NavigateControls.Add(new VipNavigateControl<PersonSearch>(PolishResources.PersonSearch));
            _navigator.RemoveDataFromPrevPages = true;
            _navigator.NavigateControls.Add(new VipNavigateControl<HierarchyPersonItemEdit>(PolishResources.ParentItemChoice));

            tableRow.Cells.Add(navigationCell);
            table.Rows.Add(tableRow);
            Controls.Add(table);

        }

        #region IPageNavigator Members

        public INavigator Navigator
        {
            get { return _navigator; }
        }
        /// <summary>
        /// It is protected, so derived controls can reach the navigator, and it is also exposed
        /// read-only through Navigator for IPageNavigator.
        /// </summary>
        protected ControlNavigator _navigator;
        string Navigator_MovePrev(string currentKey, ref QueryArgNavigation newArgNavigation)
        {
            return newArgNavigation.Key;
        }

        /// <summary>
        /// Returning the requested key unchanged means forward moves are never redirected; the
        /// previous-step handler behaves the same way.
        /// </summary>
        string Navigator_MoveTo(string currentKey, ref QueryArgNavigation newArgNavigation)
        {
            return newArgNavigation.Key;
        }

        #endregion
    }
}
