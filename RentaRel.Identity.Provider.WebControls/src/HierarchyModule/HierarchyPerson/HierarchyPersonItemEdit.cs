/*
 * Lets the user find a person inside the hierarchy being edited and select that person's place in
 * the tree; it is the person variant of the base item-edit control. The search handler looks the
 * person up by the filter text through the person service. It then asks the hierarchy service for
 * the selection path of that person's unit in the edited hierarchy and stores it in TreePath. A
 * missing filter or no match only posts a warning. Button creation and button visibility keep the
 * base defaults, and initialisation only sets the tree caption.
 */
using System.Linq;
using Hierarchy.ServiceLayer;
using Hierarchy.ServiceLayer.Utils;
using RentaRel.Framework;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyBase;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.Resources;


namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyPerson
{
    /// <summary>
    /// Represents control for selecting an hierarchy within the person hierarchy
    /// </summary>
    public class HierarchyPersonItemEdit : HierarchyBaseItemEdit<Hierarchy.DomainModel.Person>
    {
        /// <summary>
        /// Resolved from the object builder on every access instead of being kept in a field.
        /// </summary>
        private static IPersonServices PersonService
        {
            get { return ObjectBuilder.GetInstance<IPersonServices>(); }
        }
        protected override void AddButtons(System.Web.UI.WebControls.TableCell a_cell)
        {
            // do nothing
        }

        protected override void m_search_Click(object sender, System.EventArgs e)
        {
            if (m_treeSearchPanel.TreeFilter != null &&  !string.IsNullOrEmpty(m_treeSearchPanel.TreeFilter.Text))
            {
                int totalCount;
                // The filter text is the third lookup argument and all others are null; only the
                // first result is used, so with several matches the service's ordering decides
                // which person is picked.
                var person = PersonService.GetPersonByParameters(null, null,
                    m_treeSearchPanel.TreeFilter.Text, null, null, null, null, null, null, out totalCount).FirstOrDefault();
                int? personId = null;
                if (person != null)
                {
                    personId = person.Id;
                }
                if (personId.HasValue)
                {
                    // EditedHierarchyId must have a value here, because reading .Value on an empty
                    // nullable throws InvalidOperationException.
                    TreePath = HierarchyService.GetHierarchySelectionPath(EditedHierarchyId.Value, TreeUtils.FormatUnit(personId.Value));
                }
                else
                {
                    AddMessage(PolishResources.SearchError, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.WARNING);
                }
            }
            else
            {
                AddMessage(PolishResources.SearchParametersError, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.WARNING);
            }
        }
        protected override void InitHierarchyControl(QueryArgNavigation a_argNAvigation)
        {
            m_defineStructureTypeInfo.Text = PolishResources.PersonTree;
        }
        protected override void SetButtonVisibility()
        {
            // empty - we are ok with the defaults
        }
    }
}
