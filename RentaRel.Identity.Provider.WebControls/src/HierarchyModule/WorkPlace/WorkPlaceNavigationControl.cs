/*
 * Builds a one-row, one-cell table that hosts a ControlNavigator stepping through four controls:
 * the hierarchy unit search, the work place editor, the unit item editor and the person search.
 * The constructor creates the navigator and hooks LoadControl, so the unit search is shown without
 * its new-hierarchy button. OnInit hooks the first control's argument and the MoveTo routing.
 * CreateChildControls registers the controls in order. MoveTo sends the "Hierarchia" step to
 * "WorkPlaceEdit" and otherwise follows the Key carried in the navigation argument.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web;
using RentaRel.Framework.Web.Core;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Navigation.QueryNavigator;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyPerson;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyUnit;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.Resources;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.WorkPlace
{
    public class WorkPlaceNavigationControl : BaseWebControl, IPageNavigator
    {
        protected ControlNavigator m_navigator;

        public INavigator Navigator { get { return m_navigator; } }

        public WorkPlaceNavigationControl()
        {
            m_navigator = new ControlNavigator() ;
            m_navigator.LoadControl += Navigator_LoadControl;
        }

        private void Navigator_LoadControl(object sender, ControlEventArgs e)
        {
            // The `as` cast yields null for every control other than HierarchyUnitSearch, so those
            // controls return early and are left unchanged.
            var obj = (e.Control as HierarchyUnitSearch);

            if (obj == null)
                return;

            obj.ShowNewHierarchyButton = false;
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            Table main = new Table();
            main.Width = this.Width;
            main.CellSpacing = 0;
            main.CellPadding = 0;

            TableRow row = new TableRow();

            TableCell cell = new TableCell();
            // The table copies this control's Width, and the single cell takes 30 percent of it.
            cell.Width = System.Web.UI.WebControls.Unit.Percentage(30);
            cell.Controls.Add(m_navigator);

            // The key "Hierarchia" is what MoveTo matches to redirect from the unit search to the
            // work place editor.
            m_navigator.NavigateControls.Add(new VipNavigateControl<HierarchyUnitSearch>(PolishResources.HierarchyUnitListNavigator) 
            { Key = "Hierarchia" });

            m_navigator.NavigateControls.Add(new VipNavigateControl<WorkPlaceEdit>(PolishResources.WorkPlaces));

            m_navigator.NavigateControls.Add(new VipNavigateControl<HierarchyUnitItemEdit>(PolishResources.JednostkaPracy));
            m_navigator.NavigateControls.Add(new VipNavigateControl<PersonSearch>(PolishResources.AddWorkers));

            m_navigator.RemoveDataFromPrevPages = true;

            row.Cells.Add(cell);

            main.Rows.Add(row);

            Controls.Add(main);

        }

        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);

            m_navigator.CreateAgrument4FirstControl += m_navigator_CreateAgrument4FirstControl;

            m_navigator.MoveTo += m_navigator_MoveTo;
        }

        private QueryArgNavigation m_navigator_CreateAgrument4FirstControl()
        {
            // The first control always receives a "ChooseButton" parameter with an empty value.
            return new QueryArgNavigation() { Params = { { "ChooseButton", "" } } };
        }

        private string m_navigator_MoveTo(string a_strKey, ref QueryArgNavigation a_parameter)
        {

            // For example, leaving key "Hierarchia" always returns "WorkPlaceEdit" and ignores
            // a_parameter. Any other key, including "WorkPlaceEdit", returns a_parameter.Key, so
            // the argument decides the target.
            switch (a_strKey)
            {
                case "Hierarchia": return "WorkPlaceEdit";
                case "WorkPlaceEdit": return a_parameter.Key;
                default: return a_parameter.Key;
            }

        }

    }
}
