/*
 * Hosts a two-step page navigator for system accounts: the list built by SystemAccountSearch and
 * the details page built by SystemAccountEdit. The ControlNavigator is created in the constructor,
 * placed in a single-cell table by CreateChildControls, and exposed through Navigator to satisfy
 * IPageNavigator.
 */
#region Using Directives

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web.Core;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Navigation.QueryNavigator;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Account.Resources;
using RentaRel.Identity.Provider.WebControls.Common;

#endregion

namespace RentaRel.Identity.Provider.WebControls.Account
{
    /// <summary>
    /// Summary description for SystemAccountNavigation.
    /// </summary>
    public class SystemAccountNavigation : WebControl, INamingContainer, IPageNavigator
    {
        #region Member fields

        protected ControlNavigator _navigator;

        #endregion Member fields

        #region Constructors

        //constructor
        public SystemAccountNavigation()
        {
            _navigator = new ControlNavigator();
        }

        #endregion Constructors

        #region Protected member methods

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            Table layoutTab = new Table();
            // The table takes this control's Width, while the navigator's cell gets 30 percent of
            // it.
            layoutTab.Width = Width;
            layoutTab.CellSpacing = 0;
            layoutTab.CellPadding = 0;

            TableRow tableRow = new TableRow();

            TableCell tableCell = new TableCell();
            tableCell.Width = new Unit(30, UnitType.Percentage);
            tableCell.Controls.Add(_navigator);
            _navigator.NavigateControls.Add(new VipNavigateControl<SystemAccountSearch>(PolishResources.ApplicationAccountList));
            _navigator.RemoveDataFromPrevPages = true;
            _navigator.NavigateControls.Add(new VipNavigateControl<SystemAccountEdit>(PolishResources.AccountDetails));

            tableRow.Cells.Add(tableCell);            
            layoutTab.Rows.Add(tableRow);
            Controls.Add(layoutTab);
        }    

        #endregion Protected member methods

        #region Properties

        public INavigator Navigator
        {
            // Returns the same ControlNavigator instance that is placed in the table, so callers
            // drive the pages shown here.
            get { return _navigator; }
        }

        #endregion Properties
    }
}
