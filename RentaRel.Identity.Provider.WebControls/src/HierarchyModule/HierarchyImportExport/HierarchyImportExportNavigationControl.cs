/*
 * Builds the navigation strip for the hierarchy import/export screen and exposes its navigator
 * through IPageNavigator. CreateChildControls puts a ControlNavigator into the 30%-wide cell of a
 * one-row, full-width table and registers one navigate control, for
 * HierarchyBase.HierarchyImportExportPanel. The navigator is created and wired in the constructor,
 * so the Navigator property can be read before the child controls are built.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web.Core;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Navigation.QueryNavigator;
using RentaRel.Identity.Provider.WebControls.Common;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyImportExport
{
    using Unit = System.Web.UI.WebControls.Unit;
    using UnitType = System.Web.UI.WebControls.UnitType;
    [ToolboxData("<{0}:NavigationControl runat=server></{0}:NavigationControl>")]
    public class HierarchyImportExportNavigationControl : WebControl, INamingContainer, IPageNavigator
    {
        /// <summary>
        /// Created once per control instance; the same object is returned by Navigator and placed
        /// in the child tree by CreateChildControls.
        /// </summary>
        protected ControlNavigator _navigator;
        public HierarchyImportExportNavigationControl()
        {
            _navigator = new ControlNavigator();
            _navigator.MoveTo += Navigator_MoveTo;
            _navigator.MovePrev += Navigator_MovePrev;
        }

        /// <summary>
        /// Both handlers ignore the current key and return e.Key, so each move goes exactly to the
        /// key the caller supplied.
        /// </summary>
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

            Table table1 = new Table
            {
                ID = "navigationTableID",
                Width = new Unit(100d, UnitType.Percentage),
                CellSpacing = 0,
                CellPadding = 0
            };

            TableRow row1 = new TableRow();

            TableCell cell1 = new TableCell
            {
                Width = new Unit(30d, UnitType.Percentage)
            };

            cell1.Controls.Add(_navigator);
            _navigator.NavigateControls.Add(new VipNavigateControl<HierarchyBase.HierarchyImportExportPanel>(Resources.PolishResources.HierarchyImportExport));

            row1.Cells.Add(cell1);

            table1.Rows.Add(row1);

            Controls.Add(table1);
        }

        public INavigator Navigator
        {
            get { return _navigator; }
        }
    }
}
