/*
 * Hosts a two-step navigator, from the user account search list to the account editor, inside a
 * single-cell table. The navigator is exposed through IPageNavigator.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web.Navigation.QueryNavigator;
using RentaRel.Framework.Web.Core;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.Account.Resources;

namespace RentaRel.Identity.Provider.WebControls.Account
{
    [ToolboxData("<{0}:NavigationControl runat=server></{0}:NavigationControl>")]
    public class UserAccountNavigation : WebControl, INamingContainer, IPageNavigator
    {
        public UserAccountNavigation()
        {
            // Created here so Navigator returns a usable object even before child controls are
            // built.
            _navigator = new ControlNavigator();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            Table totalTable = new Table()
                               {
                                   Width = Width,
                                   CellSpacing = 0,
                                   CellPadding = 0
                               };

            TableRow totalTableTr = new TableRow();

            TableCell totalTableTrTd = new TableCell { Width = new Unit(30, UnitType.Percentage) };
            totalTableTrTd.Controls.Add(_navigator);

            // The order of the Add calls sets the steps. The search list comes first and the
            // editor second, and the editor's Return button moves back to the list.
            _navigator.NavigateControls.Add(new VipNavigateControl<UserAccountSearch>(PolishResources.UserAccountList));
            _navigator.RemoveDataFromPrevPages = true;
            _navigator.NavigateControls.Add(new VipNavigateControl<UserAccountEdit>(PolishResources.AccountDetails));

            totalTableTr.Cells.Add(totalTableTrTd);

            totalTable.Rows.Add(totalTableTr);
            
            Controls.Add(totalTable);
        }

        /// <summary>
        /// The same instance is placed in the table and returned by Navigator.
        /// </summary>
        protected ControlNavigator _navigator;

        public INavigator Navigator
        {
            get { return _navigator; }
        }
    }
}
