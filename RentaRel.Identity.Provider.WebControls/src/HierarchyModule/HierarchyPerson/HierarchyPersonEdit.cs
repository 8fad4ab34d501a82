/*
 * Handles the person-tree edit page's button clicks by turning them into navigation requests or a
 * tree search. Add-relation and change-parent each build a QueryArgNavigation whose Key and
 * CommandName name the target page. They pass the edited tree's id and the selected node, then
 * hand the argument to MoveNext. Search resolves the filter text to a person through the person
 * service and looks that person up in the edited tree through the inherited hierarchy service. It
 * then either sets SearchItem to the item's tree id or adds a warning.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using RentaRel.Framework;
using RentaRel.Framework.Web.Navigation.QueryNavigator;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Framework.Web.Core;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyBase;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.Resources;
using Hierarchy.ServiceLayer;
using RentaRel.Framework.Log;
using Hierarchy.ServiceLayer.Utils;
using Hierarchy.DomainModel;
using static Hierarchy.DomainModel.DomainEvents;
using Hierarchy.DomainModel.Events;
using Hierarchy.DomainModel.Events.UnitHierarchyEvents;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyPerson
{
    /// <summary>
    /// Edit page for a tree of people. Adds no extra buttons and skips the sub-tree checks used by
    /// the unit tree.
    /// </summary>
    public class HierarchyPersonEdit : HierarchyBaseEdit<Hierarchy.DomainModel.Person>
    {
        #region Service

        /// <summary>
        /// Resolved from the container on every access; the page keeps no reference to it.
        /// </summary>
        private static IPersonServices PersonService
        {
            get
            {
                return ObjectBuilder.GetInstance<IPersonServices>();
            }
        }

        #endregion

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }
        protected override void m_publish_Click(object sender, EventArgs e)
        {
            base.m_publish_Click(sender, e);
        }
        /// <summary>
        /// Adds nothing to the supplied cell.
        /// </summary>
        protected override void AddButtons(TableCell a_cell)
        {

        }
        protected override void InitHierarchyControl(QueryArgNavigation a_navigation)
        {
            // Only the label text is set here; no navigation parameter is read.
            this.m_defineStructureTypeInfo.Text = PolishResources.PersonTree;
        }

        /// <summary>
        /// With no node selected, an empty PersonId is sent so the search page still receives the
        /// key.
        /// </summary>
        protected override void m_addRelation_Click(object sender, EventArgs e)
        {
            // For a tree not yet saved, EditedHierarchyId is null and the click does nothing.
            if (this.EditedHierarchyId != null)
            {
                QueryArgNavigation l_arg = new QueryArgNavigation();
                l_arg.Key = "PersonSearch";
                l_arg.CommandName = "PersonSearch";
                l_arg.Params.Add("HierarchyId", this.EditedHierarchyId.ToString());
                // The node's Id passes through TreeUtils.GetId, and only that numeric result is
                // sent, not the raw Id.
                if (this.m_Tree.SelectedNode != null && String.IsNullOrEmpty(this.m_Tree.SelectedNode.Id) == false)
                {
                    l_arg.Params.Add("PersonId", TreeUtils.GetId(this.m_Tree.SelectedNode.Id).ToString());
                }
                else
                {
                    l_arg.Params.Add("PersonId", "");
                }
                this.MoveNext(l_arg);
			}
		}
		protected override void m_changeParent_Click(object sender, EventArgs e)
		{
            // A selected node is required because SelectedNode.Id is read directly below.
            if (this.CheckIfTreeItemIsSelected())
            {
                QueryArgNavigation l_arg = new QueryArgNavigation();
                l_arg.Key = "HierarchyPersonItemEdit";
                l_arg.CommandName = "HierarchyPersonItemEdit";
                // The parentheses do not change the result. A null EditedHierarchyId becomes an
                // empty string.
                l_arg.Params.Add("HierarchyId", (this.EditedHierarchyId).ToString());
                // The raw node Id is passed here, unlike add-relation, which sends the id parsed
                // by TreeUtils.GetId.
                l_arg.Params.Add("ItemId", this.m_Tree.SelectedNode.Id);
                this.MoveNext(l_arg);
				
			}
		}

		protected override void m_search_Click(object sender, EventArgs e)
		{
            // A missing filter box or empty text shows the missing-parameters warning, and the
            // person service is never called.
            if (this.m_treeSearchPanel.TreeFilter != null && String.IsNullOrEmpty(this.m_treeSearchPanel.TreeFilter.Text) == false)
            {
                IPersonServices l_service = HierarchyPersonEdit.PersonService;
                Int32 l_count;
                // Only the first person matching the filter is tried. A person who matches but
                // sits later in the results is reported as not in the tree.
                PersonDT l_person = l_service.GetPersonByParameters(null, null, this.m_treeSearchPanel.TreeFilter.Text, null, null, null, null, null, null, out l_count).FirstOrDefault();
                // A null EditedHierarchyId leads to the person-not-found warning even when a
                // person matched the filter.
                if (l_person != null && this.EditedHierarchyId != null)
                {
                    var l_personItem = this.HierarchyService.GetHierarchyItem((Int32)this.EditedHierarchyId, l_person.Id);
                    if (l_personItem != null)
                    {
                        this.SearchItem = l_personItem.TreeId;
                    }
                    else
                    {
                        this.AddMessage(PolishResources.SearchPersonHierarchyError, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.Warning);
                    }
                }
                else
                {
                    this.AddMessage(PolishResources.SearchPersonError, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.Warning);
                }
            }
            else
            {
                this.AddMessage(PolishResources.SearchParametersError, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.Warning);
            }
		}

    }
}
