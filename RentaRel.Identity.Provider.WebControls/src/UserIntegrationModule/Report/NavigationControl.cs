/*
 * Hosts a two-step navigator inside a single-cell table: the first step lists events with
 * EventsSearch and the second shows one event with EventsDetails. The control exposes that
 * navigator through IPageNavigator so the page can drive moves between the steps.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Navigation.QueryNavigator;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources;
using RentaRel.Identity.Provider.WebControls.UserIntegrationModule;

namespace RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Report
{
    [ToolboxData("<{0}:NavigationControl runat=server></{0}:NavigationControl>")]
    public class NavigationControl : WebControl, INamingContainer, RentaRel.Framework.Web.Core.IPageNavigator
    {
        protected ControlNavigator _navigator;

        /// <summary>
        /// Constructor.
        /// </summary>
        public NavigationControl()
            : base()
        {
            // Created in the constructor rather than in CreateChildControls, so Navigator returns
            // it even before the child controls exist.
            _navigator = new ControlNavigator();
        }

        #region WebControl

        /// <summary>
        /// Tworzy kontrolki potomne.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            Table tblBody = new Table();
            // The table takes the control's own width, and the navigator cell gets 30% of it.
            tblBody.Width = this.Width;
            tblBody.CellSpacing = 0;
            tblBody.CellPadding = 0;

            TableRow row = new TableRow();
            TableCell cell = new TableCell();
            cell.Width = new Unit(30, UnitType.Percentage);
            cell.Controls.Add(_navigator);

            #region ControlNavigator

            // The order of adding sets the step order: the search list first and the details
            // second.
            _navigator.NavigateControls.Add(new VipNavigateControl<EventsSearch>(PolishResources.EventsList));
            // When moving back, the data kept for the step that is left is discarded.
            _navigator.RemoveDataFromPrevPages = true;
            _navigator.NavigateControls.Add(new VipNavigateControl<EventsDetails>(PolishResources.EventDetails));

            #endregion // ControlNavigator

            row.Cells.Add(cell);
            tblBody.Rows.Add(row);

            this.Controls.Add(tblBody);
        }

        #endregion // WebControl

        #region IPageNavigator

        /// <summary>
        /// Navigator strony.
        /// </summary>
        public RentaRel.Framework.Web.Core.Navigation.INavigator Navigator
        {
            get
            {
                // This is the same instance that CreateChildControls places on the page.
                return _navigator;
            }
        }

        #endregion // IPageNavigator
    }
}
