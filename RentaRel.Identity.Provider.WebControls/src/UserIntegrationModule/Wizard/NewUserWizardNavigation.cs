/*
 * Builds a web control that places a ControlNavigator in a single-cell table with no spacing or
 * padding. It then registers the eight new-user wizard steps on that navigator as
 * VipNavigateControl entries, each typed by its step control and titled from PolishResources. The
 * navigator instance is the one returned by Navigator.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web.Core;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Navigation.QueryNavigator;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.UserIntegrationModule.NewUser;
using RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources;

namespace RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Wizard
{
    /// <summary>
    /// Kreator nowego użytkownika: konto, atrybuty, hasło, aplikacje, profil, role, jednostki i podsumowanie.
    /// Kroki przechodzą do następnego w tej kolejności, chyba że same wskażą klucz innego kroku.
    /// </summary>
    [ToolboxData("<{0}:NewUserWizardNavigation runat=server></{0}:NewUserWizardNavigation>")]
    public class NewUserWizardNavigation : WebControl, INamingContainer, IPageNavigator
    {
        /// <summary>
        /// The navigator is created together with the control, so Navigator returns the same
        /// instance before and after CreateChildControls. The steps are added to it only when
        /// CreateChildControls runs.
        /// </summary>
        protected ControlNavigator _navigator = new ControlNavigator();

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            var cell = new TableCell();
            cell.Controls.Add(_navigator);
            var row = new TableRow();
            row.Cells.Add(cell);
            // Width is copied from this control at the moment child controls are built. A later
            // change to Width does not reach the table.
            var table = new Table { Width = Width, CellSpacing = 0, CellPadding = 0 };
            table.Rows.Add(row);

            // The order of these Add calls sets the default step sequence. Moving or inserting a
            // line changes which step follows which.
            _navigator.NavigateControls.Add(new VipNavigateControl<MainAccountData>(PolishResources.WizardAccount));
            _navigator.NavigateControls.Add(new VipNavigateControl<UserAttribute>(PolishResources.WizardAttributes));
            _navigator.NavigateControls.Add(new VipNavigateControl<UserPassword>(PolishResources.WizardPassword));
            _navigator.NavigateControls.Add(new VipNavigateControl<UserApplication>(PolishResources.WizardApplications));
            _navigator.NavigateControls.Add(new VipNavigateControl<NewUserProfile>(PolishResources.WizardProfile));
            _navigator.NavigateControls.Add(new VipNavigateControl<RoleToProfile>(PolishResources.WizardRoles));
            _navigator.NavigateControls.Add(new VipNavigateControl<UnitToProfile>(PolishResources.WizardUnits));
            _navigator.NavigateControls.Add(new VipNavigateControl<FinishWizard>(PolishResources.FinishTitle));

            Controls.Add(table);
        }

        public INavigator Navigator => _navigator;
    }
}
