/*
 * Lists unit hierarchies so the user can pick one to attach as a subhierarchy of the hierarchy
 * being edited, then returns to the hierarchy-unit edit screen. InitHierarchyControl copies the
 * hierarchy and unit ids from the navigation parameters into ViewState so they survive postbacks,
 * and FindItems, ValidChooseHierarchy and m_choose_Click all read them from there. Choosing
 * validates the selected row first and only then calls the service, with error and success
 * handlers registered so that domain events become page messages. The base edit, new and show
 * actions do nothing here, and the edit, new and delete buttons are hidden at pre-render.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using Hierarchy.DomainModel;
using static Hierarchy.DomainModel.DomainEvents;
using Hierarchy.ServiceLayer;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.Base;
using RentaRel.Framework.Log;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyBase;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.Resources;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyUnit
{
    /// <summary>
    /// Control for searching a hierarchy represented by a Unit.
    /// </summary>
    public class HierarchySubhierarchySearch : HierarchyBaseSearch<global::Hierarchy.DomainModel.Unit>
    {
        /// <summary>
        /// Returns -1 when no id has been stored, for example when the HierarchyId parameter was
        /// missing or not an integer.
        /// </summary>
        protected int EditedHierarchyId
        {
            get
            {
                if (ViewState["HIERARCHY_ID"] == null)
                {
                    return -1;
                }

                return Convert.ToInt32(ViewState["HIERARCHY_ID"]);
            }
            set
            {
                ViewState["HIERARCHY_ID"] = value;
            }
        }

        /// <summary>
        /// Null when no UnitId was stored; that null is passed unchanged to
        /// AddNewSubHierarchyToHierarchy.
        /// </summary>
        protected int? EditedUnitId
        {
            get
            {
                if (ViewState["HIERARCHY_UNIT_ID"] == null)
                {
                    return null;
                }

                return Convert.ToInt32(ViewState["HIERARCHY_UNIT_ID"]);
            }
            set
            {
                ViewState["HIERARCHY_UNIT_ID"] = value;
            }
        }

        protected Button m_choose;
        protected Button m_back;

        /// <summary>
        /// Built once in the constructor and registered with the domain events only while the add
        /// call in m_choose_Click runs.
        /// </summary>
        private Action Error;
        private Action AddSubhierarchySuccess;

        public HierarchySubhierarchySearch() : base()
        {            
            Error = () =>
            {
                AddMessage(PolishResources.ErrorOccured, VALIDATOR_TYPE.Error);
            };
            AddSubhierarchySuccess = () =>
            {
                AddMessage(PolishResources.SuccessAddSubhierarchy, VALIDATOR_TYPE.Info);
            };
        }

        /// <summary>
        /// OnInit attaches Click handlers right after base.OnInit, so these buttons must already
        /// exist by then.
        /// </summary>
        protected override void AddButtons(System.Web.UI.Control a_container)
        {
            m_choose = new Button();
            m_choose.ID = "m_choose";
            m_choose.Text = PolishResources.Choose;
            m_choose.Visible = true;
            m_choose.CssClass = "CSS_Button";
            a_container.Controls.Add(m_choose);

            m_back = new Button();
            m_back.ID = "m_back";
            m_back.Text = PolishResources.Back;
            m_back.Visible = true;
            m_back.CssClass = "CSS_Button";
            a_container.Controls.Add(m_back);
        }

        protected override void InitHierarchyControl(QueryArgNavigation a_NavigationArg)
        {
            // The key only has to be present; its value is ignored.
            if (a_NavigationArg.Params.ContainsKey("ChooseButton"))
            {
                ControlState.EditButtonsVisible = false;
            }

            // A failed parse leaves the property unchanged, so a HierarchyId of "abc" keeps the
            // stored id, or -1 on the first load.
            int id = 0;
            if (a_NavigationArg.Params.ContainsKey("HierarchyId") && Int32.TryParse(a_NavigationArg.Params["HierarchyId"], out id))
                EditedHierarchyId = id;
            if (a_NavigationArg.Params.ContainsKey("UnitId") && Int32.TryParse(a_NavigationArg.Params["UnitId"], out id))
                EditedUnitId = id;
        }

        protected override DataTable FindItems(int? a_firstIndex, int? a_maxCount, string a_sortedProperty,
            bool? a_sortAscending, out int a_allItemCount)
        {
            // The state value "0" maps to true and "1" to false; any other value leaves null,
            // which is passed to the service as is.
            bool? activated = null;
            switch (ControlState.Activated)
            {
                case "0":
                    activated = true;
                    break;
                case "1":
                    activated = false;
                    break;
            }

            bool? published = null;
            switch (ControlState.Published)
            {
                case "0":
                    published = true;
                    break;
                case "1":
                    published = false;
                    break;
            }

            // Holds the edited hierarchy followed by every current subhierarchy id, for example 7,
            // 12, 15, and is passed to the query together with RestrictHierarchies.
            var relatedHierarchiesIds = new ArrayList();
            relatedHierarchiesIds.Add(EditedHierarchyId);
            foreach (var subhierarchy in HierarchyService.GetAllSubhierarachyForHierarchy(EditedHierarchyId))
            {
                relatedHierarchiesIds.Add(subhierarchy.SubhierarchyId);
            }


            var hierarchies = HierarchyService.GetHierarchiesByParametersWithRestrictions(ControlState.Name, published, activated,
                a_firstIndex, a_maxCount, a_sortedProperty, a_sortAscending, out a_allItemCount, relatedHierarchiesIds, RestrictHierarchies);
            // The table can be null, so column headers are renamed only when rows came back.
            DataTable result = HierarchyService.GetDataTableHierarchies(hierarchies);

            if (result != null)
            {
                ChangeColumnsText(result);
            }

            return result;
        }

        /// <summary>
        /// The base edit action is overridden to do nothing on this screen, as are new and show
        /// below.
        /// </summary>
        protected override void m_Edit_Click(object sender, EventArgs e)
        {        
        }

        protected override void m_New_Click(object sender, EventArgs e)
        {
        }

        protected override void m_Show_Click(object sender, EventArgs e)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            m_choose.Click += new EventHandler(m_choose_Click);
            m_back.Click += new EventHandler(m_back_Click);
            // Registers this control's RestrictHierarchies member, keyed by ClientID, with the
            // claim-driven modifier using a hierarchy-restriction expression.
            ClaimDrivenModifier.AddControlToModify(ClientID, "RestrictHierarchies", new ClaimsConfiguration.Expression.ClaimsDrivenModifierExpression("VIP_HUNT_LCL_EDT", ClaimsConfiguration.Expression.ExpressionType.ClaimHierarchyRestriction));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            m_Edit.Visible = m_New.Visible = m_Delete.Visible = false;
        }

        /// <summary>
        /// Returns to the hierarchy-unit edit screen without passing any parameters.
        /// </summary>
        private void m_back_Click(object sender, EventArgs e)
        {
            QueryArgNavigation newNav = new QueryArgNavigation();
            newNav.Key = "HierarchyUnitEdit";
            MovePrev(newNav);
        }

        void m_choose_Click(object sender, EventArgs e)
        {
            // The && short-circuits, so validation runs only when a row is selected; the first
            // selected value is taken as the chosen hierarchy id.
            if (m_searchPanel.IsRowSelected() && ValidChooseHierarchy(m_searchPanel.ResultGrid.SelectedValues[0]))
            {
                // The nested scopes keep both handlers registered only around the add call and the
                // navigation, so events raised there turn into page messages.
                using (Hierarchy.DomainModel.DomainEvents.Error.Register(Error))
                {
                    using (ActionSuccess.Register(AddSubhierarchySuccess))
                    {
                        HierarchyService.AddNewSubHierarchyToHierarchy(EditedHierarchyId, EditedUnitId, Convert.ToInt32(m_searchPanel.ResultGrid.SelectedValues[0]));
                        QueryArgNavigation newNav = new QueryArgNavigation();
                        newNav.Key = "HierarchyUnitEdit";
                        // The edit screen gets the hierarchy id back, with AddHierarchy set to the
                        // text True.
                        newNav.Params.Add("ID", EditedHierarchyId.ToString());
                        newNav.Params.Add("AddHierarchy", true.ToString());
                        MovePrev(newNav);
                    }
                }
            }
        }

        /// <summary>
        /// Runs three checks, and the first one that fails adds an error message and returns false.
        /// The candidate must not already be a subhierarchy of the edited hierarchy, it must have
        /// no subhierarchies of its own, and GetUnitsForMarkHierarchy must find no units for it
        /// against the edited hierarchy and its subhierarchies.
        /// </summary>
        private bool ValidChooseHierarchy(object a_hierarchyId)
        {
            ArrayList hierarchiesRelatedTo = new ArrayList();
            hierarchiesRelatedTo.Add(EditedHierarchyId);
            // The loop fills hierarchiesRelatedTo and checks for duplicates in the same pass, so
            // the list is complete only when no duplicate is found.
            foreach (var relation in HierarchyService.GetAllSubhierarachyForHierarchy(Convert.ToInt32(EditedHierarchyId)))
            {
                hierarchiesRelatedTo.Add(relation.SubhierarchyId);
                if (relation.SubhierarchyId == Convert.ToInt32(a_hierarchyId))
                {
                    AddMessage(PolishResources.DuplicateHierarchyError, VALIDATOR_TYPE.Error);
                    return false;
                }
            }
            var subhierarchies = HierarchyService.GetAllSubhierarachyForHierarchy(Convert.ToInt32(a_hierarchyId));
            if (subhierarchies != null && subhierarchies.Count() > 0)
            {
                AddMessage(PolishResources.FoundSubhierarchyForHierarchy, VALIDATOR_TYPE.Error);
                return false;
            }

            var workplaces = HierarchyService.GetUnitsForMarkHierarchy(Convert.ToInt32(a_hierarchyId), hierarchiesRelatedTo);
            if (workplaces != null && workplaces.Count() > 0)
            {
                // Starts with ": " (length 2), so a comma goes only before the second and later
                // ids; the ids 5 and 9 give ": 5,9".
                var text = new StringBuilder(": ");
                foreach (UnitRelationDT relation in workplaces)
                {
                    if (text.Length > 2)
                        text.Append(",");
                    text.Append(relation.Slave.PrimaryId);                    
                }

                AddMessage(PolishResources.FoundUnitsForMarkHierarchy + text.ToString(), VALIDATOR_TYPE.Error);
                return false;
            }

            return true;
        }
    }
}
