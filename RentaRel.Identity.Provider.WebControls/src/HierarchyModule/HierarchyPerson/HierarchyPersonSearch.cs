/*
 * Drives the person-hierarchy search list and sends the user on to the HierarchyPersonEdit step.
 * Edit and Show both need a selected grid row and pass its first selected value as ID. They differ
 * only in the HierarchyEditable flag, which is "true" for Edit and "false" for Show. New always
 * passes an empty ID with HierarchyEditable set to "true". Every navigation argument carries the
 * same key and command name, which must match the step the navigator opens. On init, claim-driven
 * rules are registered for the New and Delete buttons and for restricting the listed hierarchies.
 */
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyBase;


namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyPerson
{
    /// <summary>
    /// Represents control for person hierarchies searchig
    /// </summary>
    public class HierarchyPersonSearch : HierarchyBaseSearch<Hierarchy.DomainModel.Person>
    {

        protected override void AddButtons(System.Web.UI.Control a_container)
        {
            // do nothing
        }
        protected override void InitHierarchyControl(QueryArgNavigation a_NavigationArg)
        {
            // The edit buttons are switched on here, but New and Delete can still be hidden by the
            // claim rules registered in OnInit.
            ControlState.EditButtonsVisible = true;
        }
        protected override void m_Edit_Click(object sender, System.EventArgs e)
        {
            // With no selected row the click does nothing and shows no message; Show behaves the
            // same way.
            if (m_searchPanel.IsRowSelected())
            {
                QueryArgNavigation newNavigation = new QueryArgNavigation();
                newNavigation.Key = "HierarchyPersonEdit";
                newNavigation.CommandName = "HierarchyPersonEdit";
                newNavigation.Params.Add("ID", m_searchPanel.ResultGrid.SelectedValues[0]);
                newNavigation.Params.Add("HierarchyEditable", "true");
                MoveNext(newNavigation);
            }
        }

        protected override void m_New_Click(object sender, System.EventArgs e)
        {
            QueryArgNavigation newNavigation = new QueryArgNavigation();
            newNavigation.Key = "HierarchyPersonEdit";
            newNavigation.CommandName = "HierarchyPersonEdit";
            // A new hierarchy is requested with an empty string as ID rather than a grid value.
            newNavigation.Params.Add("ID", "");
            newNavigation.Params.Add("HierarchyEditable", "true");
            MoveNext(newNavigation);
        }
        protected override void m_Show_Click(object sender, System.EventArgs e)
        {
            if (m_searchPanel.IsRowSelected())
            {
                QueryArgNavigation newNavigation = new QueryArgNavigation();
                newNavigation.Key = "HierarchyPersonEdit";
                newNavigation.CommandName = "HierarchyPersonEdit";
                newNavigation.Params.Add("ID", m_searchPanel.ResultGrid.SelectedValues[0]);
                newNavigation.Params.Add("HierarchyEditable", "false");
                MoveNext(newNavigation);
            }
        }

        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            // New and Delete depend on the same claim, so a user without it loses both buttons
            // together.
            ClaimDrivenModifier.AddControlToModify(m_New.ClientID, "Visible",
                                                   new ClaimsDrivenModifierExpression(
                                                       "VIP_HPER_EDT",
                                                       ExpressionType.ClaimValue));
            ClaimDrivenModifier.AddControlToModify(m_Delete.ClientID, "Visible",
                                                   new ClaimsDrivenModifierExpression(
                                                       "VIP_HPER_EDT",
                                                       ExpressionType.ClaimValue));
            // This rule targets the whole control by its ClientID and sets RestrictHierarchies
            // from a hierarchy-restriction claim instead of a plain claim value.
            ClaimDrivenModifier.AddControlToModify(ClientID, "RestrictHierarchies",
                                                   new ClaimsDrivenModifierExpression(
                                                       "VIP_HPER_LCL_EDT",
                                                       ExpressionType.ClaimHierarchyRestriction));
        }

    }
}
