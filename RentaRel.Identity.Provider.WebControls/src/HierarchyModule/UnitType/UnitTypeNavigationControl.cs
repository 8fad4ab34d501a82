/*
 * Builds a one-row, one-cell table that hosts a navigator and registers two steps in it: the unit
 * type search list, then the edit form. The page reaches that navigator through the Navigator
 * property, which returns the instance placed in the table.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using RentaRel.Framework.Web.Core;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Framework.Web.Navigation.QueryNavigator;
using RentaRel.Identity.Provider.WebControls.Common;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.UnitType
{
    using Unit = System.Web.UI.WebControls.Unit;
    using UnitType = System.Web.UI.WebControls.UnitType;

    /// <summary>
    /// Two-step navigator: the unit type list, then the edit form.
    /// </summary>
    [ToolboxData("<{0}:NavigationControl runat=server></{0}:NavigationControl>")]
    public class UnitTypeNavigationControl : WebControl, INamingContainer, IPageNavigator
    {   
        #region Fields

        /// <summary>
        /// Created in the constructor, so Navigator returns a non-null instance even before
        /// CreateChildControls has run.
        /// </summary>
        protected ControlNavigator _navigator;

        #endregion

        public UnitTypeNavigationControl()
        {
            _navigator = new ControlNavigator();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            var tmpTable = new Table();
            // The table copies this control's own Width, so sizing the control sizes the table.
            tmpTable.Width = Width;
            tmpTable.CellSpacing = 0;
            tmpTable.CellPadding = 0;

            var row = new TableRow();
            var cell = new TableCell();

            cell.Width = new Unit(30, UnitType.Percentage);
            cell.Controls.Add(_navigator);
            // NextKey sends the list forward to the edit step.
            _navigator.NavigateControls.Add(new VipNavigateControl<UnitTypeSearch>(Resources.PolishResources.UnitTypeListNavigator) { NextKey = "UnitTypeEdit" });
            // Going forward clears the data of earlier pages, so each visit to the list starts
            // again from its own defaults.
            _navigator.RemoveDataFromPrevPages = true;
            // No NextKey is set here, unlike the list step.
            _navigator.NavigateControls.Add(new VipNavigateControl<UnitTypeEdit>(Resources.PolishResources.UnitTypeDetailsNavigator));
            
            row.Cells.Add(cell);
            tmpTable.Rows.Add(row);
            Controls.Add(tmpTable);
        }

        #region IPageNavigator Members

        /// <summary>
        /// Returns the same instance added to the table cell, so navigation done through this
        /// property changes what this control shows.
        /// </summary>
        public INavigator Navigator
        {
            get
            {
                return _navigator;
            }
        }

        #endregion
    }
}
