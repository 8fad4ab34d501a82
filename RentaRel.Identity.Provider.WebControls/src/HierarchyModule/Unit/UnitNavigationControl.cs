/*
 * Builds a one-cell table that hosts a ControlNavigator stepping between unit screens: search,
 * unit details, history, merge selection and merged-unit search. The constructor creates the
 * navigator and wires its MoveTo and MovePrev events. CreateChildControls then places the
 * navigator in the table and registers its entries in order. The navigator is exposed as Navigator
 * so that containing pages can drive it.
 */
using RentaRel.Framework.Web.Core;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Navigation.QueryNavigator;
using System.Web.UI.WebControls;
using System.Web.UI;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.Resources;
using RentaRel.Identity.Provider.WebControls.Common;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.Unit
{
    using UnitType = System.Web.UI.WebControls.UnitType;
    public class UnitNavigationControl : WebControl, INamingContainer, IPageNavigator
    {
        /// <summary>
        /// Created in the constructor rather than in CreateChildControls, so Navigator is non-null
        /// before child controls are built.
        /// </summary>
        protected ControlNavigator m_navigator;
       

		public UnitNavigationControl()
		{
            m_navigator = new ControlNavigator();            
            // Both handlers return the key carried by the navigation argument, so a forward or
            // backward move goes to the requested key unchanged.
            m_navigator.MoveTo += new ControlNavigator.MoveToHandler(Navigator_MoveTo);
            m_navigator.MovePrev += new ControlNavigator.MovePrevHandler(Navigator_MovePrev);
        }

        private string Navigator_MovePrev(string a_strCurrentKey, ref QueryArgNavigation e)
        {
            return e.Key;
        }

        private string Navigator_MoveTo(string a_strCurrentKey, ref QueryArgNavigation e)
        {
            return e.Key;
        }
       
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Table table = new Table();
            table.Width = this.Width;
            table.CellSpacing = 0;
            table.CellPadding = 0;

            TableRow tableRowForNavigateControl = new TableRow();
            
            TableCell tableCellForNavigateControl = new TableCell();
            // The navigator's cell takes 30% of the table, and the table copies this control's
            // Width.
            tableCellForNavigateControl.Width = new System.Web.UI.WebControls.Unit(30.0, UnitType.Percentage);                  
            tableCellForNavigateControl.Controls.Add(m_navigator);
            // NextKey sends forward navigation from this search list to the "UnitEdit" key.
            m_navigator.NavigateControls.Add(new VipNavigateControl<UnitSearch>(PolishResources.Units) { NextKey = "UnitEdit" });
            m_navigator.NavigateControls.Add(new VipNavigateControl<UnitEdit>(PolishResources.UnitDetailsNavigator));
            m_navigator.NavigateControls.Add(new VipNavigateControl<HistoryItemsList>(PolishResources.History));
            // These last two entries reuse UnitSearch, so explicit Key values keep them apart from
            // the first search entry.
            m_navigator.NavigateControls.Add(new VipNavigateControl<UnitSearch>(PolishResources.SelectUnitToMerge) { Key = "UnitMerge" });
            m_navigator.NavigateControls.Add(new VipNavigateControl<UnitSearch>(PolishResources.SearchUnitsMergedToThisUnit) { Key = "ShowMerged" });

            m_navigator.RemoveDataFromPrevPages = true;

            tableRowForNavigateControl.Cells.Add(tableCellForNavigateControl);
            table.Rows.Add(tableRowForNavigateControl);

            Controls.Add(table);
		}

        /// <summary>
        /// Returns the same instance created in the constructor.
        /// </summary>
        public INavigator Navigator { get { return m_navigator; } }
	  
   }

}
