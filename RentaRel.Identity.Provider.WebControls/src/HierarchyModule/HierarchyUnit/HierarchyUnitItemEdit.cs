/*
 * Edits the placement of one item in a unit hierarchy tree and, when a person id arrives through
 * navigation, switches to an assign mode. The id is kept in ViewState. In that mode the add-parent
 * button is hidden and an assign button appears. The assign button calls
 * PersonService.SetWorkPlace with the person, the hierarchy and the selected unit. While that call
 * runs, domain-event handlers are registered that turn success or error into page messages.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework;
using RentaRel.Framework.Web.Navigation.QueryNavigator;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Framework.Web.Core;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyBase;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.Resources;
using RentaRel.Framework.Log;
using Hierarchy.ServiceLayer;
using Hierarchy.ServiceLayer.Utils;
using Hierarchy.DomainModel;
using static Hierarchy.DomainModel.DomainEvents;
using Hierarchy.DomainModel.Events;
using Hierarchy.DomainModel.Events.UnitHierarchyEvents;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyUnit
{
    [System.Runtime.InteropServices.Guid("B0144E83-1270-4570-A50E-144E62BE771E")]
    public class HierarchyUnitItemEdit : HierarchyBaseItemEdit<Hierarchy.DomainModel.Unit>
    {
        #region fields

        /// <summary>
        /// Created in the constructor and added to the page in AddButtons; events are wired in
        /// OnInit.
        /// </summary>
        private Button m_addWorkPlace;
        private Action ChangeWorkPlaceSuccess;
        /// <summary>
        /// Used both as the ViewState key and as the navigation param name, so the two always
        /// match.
        /// </summary>
        private readonly String m_personKey = "PersonId";
        #endregion

        #region properties
        /// <summary>
        /// Null means no person was passed, which keeps the control in its normal item-edit mode.
        /// </summary>
        private Int32? PersonId
        {
            get
            {
                if (this.ViewState[this.m_personKey] == null)
                {
                    return null;
                }
                return (Int32?)this.ViewState[this.m_personKey];
            }
            set { this.ViewState[this.m_personKey] = value; }
        }
        private static IPersonServices PersonService
        {
            get
            {
                return ObjectBuilder.GetInstance<IPersonServices>();
            }
        }
        private static IUnitServices UnitService
        {
            get { return ObjectBuilder.GetInstance<IUnitServices>(); }
        }
        #endregion

        #region ctor

        public HierarchyUnitItemEdit()
        {
            this.m_addWorkPlace = new Button();

            // Error and ChangeWorkPlaceSuccess only add page messages; they take effect only while
            // registered around SetWorkPlace.
            this.Error = () =>
            {
                this.AddMessage(PolishResources.ErrorOccured, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.Error);
            };

            this.ChangeWorkPlaceSuccess = () =>
            {
                this.AddMessage(PolishResources.WorkPlaceSaved, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.Success);
            };
        }
        #endregion

        #region Inherited

        protected override void AddButtons(TableCell a_cell)
        {
            this.m_addWorkPlace.Text = PolishResources.Przypisz;
            this.m_addWorkPlace.CssClass = ButtonStyle;
            a_cell.Controls.Add(this.m_addWorkPlace);
        }
        /// <summary>
        /// A PersonId param that is not an integer clears the person; a missing param leaves the
        /// value saved in ViewState in place.
        /// </summary>
        protected override void InitHierarchyControl(RentaRel.Framework.Web.Core.Navigation.QueryArgNavigation a_argNAvigation)
        {
            this.m_defineStructureTypeInfo.Text = PolishResources.UnitsTree; 
            if (a_argNAvigation.Params.ContainsKey(this.m_personKey))
            {
                Int32 l_personId;
                if (Int32.TryParse(a_argNAvigation.Params[this.m_personKey], out l_personId) == false)
                {
                    this.PersonId = null;
                }
                else
                {
                    this.PersonId = l_personId;
                }
            }
        }
        /// <summary>
        /// Looks up the first unit whose parameters match the filter text, formats its id with
        /// TreeUtils.FormatUnit, and sets TreePath to the selection path the hierarchy service
        /// returns for it.
        /// </summary>
        protected override void m_search_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(this.m_treeSearchPanel.TreeFilter.Text) == false)
            {
                IUnitServices l_service = HierarchyUnitItemEdit.UnitService;
                Int32 l_count;
                UnitDT l_unit = l_service.GetUnitsByParameters(null, null, this.m_treeSearchPanel.TreeFilter.Text, null, null, null, null, null, null, null, null, false, null, null, null, null, null, null, out l_count).FirstOrDefault();
                Int32? l_id = l_unit == null ? (Int32?)null : l_unit.Id;
                if (l_id != null)
                {
                    this.TreePath = this.HierarchyService.GetHierarchySelectionPath((Int32)this.EditedHierarchyId, TreeUtils.FormatUnit(l_unit.Id));
                }
                else
                {
                    this.AddMessage(PolishResources.SearchError, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.Warning);
                }
            }
            else
            {
                this.AddMessage(PolishResources.SearchParametersError, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.Warning);
            }
        }
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.m_addWorkPlace.Click += new EventHandler(m_addWorkPlace_Click);
            this.m_addWorkPlace.Load += new EventHandler(m_addWorkPlace_Load);
        }
        /// <summary>
        /// In assign mode (PersonId present) changing the parent is not offered.
        /// </summary>
        protected override void SetButtonVisibility()
        {
            this.m_addParent.Visible = !this.PersonId.HasValue;
        }
        /// <summary>
        /// Each guard fails silently except the hierarchy check, which warns. A selected id of 0 or
        /// less is also skipped.
        /// </summary>
        private void m_addWorkPlace_Click(object sender, EventArgs e)
        {
            if (this.IsItemSelected() && this.CheckIfSelectedTreeItemIsNotUnderHierarchyAndNotHierarchyItself("Nie można przypisać pracowników do hierarchi lub jej podelementów w ramach innej hierarchi."))
            {
                if (this.EditedHierarchyId != null)
                {
                    if (this.PersonId != null)
                    {
                        Int32 l_id;
                        if ((l_id = TreeUtils.GetId(this.m_Tree.SelectedNode.Id)) > 0)
                        {
                            // Register returns a disposable, so both handlers are active only
                            // during SetWorkPlace and are removed when the using blocks end, even
                            // on an exception.
                            using (Hierarchy.DomainModel.DomainEvents.ActionSuccess.Register(this.ChangeWorkPlaceSuccess))
                            {
                                using (Hierarchy.DomainModel.DomainEvents.Error.Register(this.Error))
                                {
                                    PersonService.SetWorkPlace((Int32)this.PersonId, (Int32)this.EditedHierarchyId, l_id);
                                }
                            }
                        }
                    }
                }
            }
        }
        private void m_addWorkPlace_Load(object sender, EventArgs e)
        {
            this.m_addWorkPlace.Visible = this.PersonId.HasValue == true;
        }
        /// <summary>
        /// An empty selection passes; a selected value that TreeUtils.ContainsHierarchy flags fails
        /// and shows the given warning instead of a fixed one.
        /// </summary>
        private Boolean CheckIfSelectedTreeItemIsNotUnderHierarchyAndNotHierarchyItself(String a_message)
        {
            Boolean l_valid = true;
            if (String.IsNullOrEmpty(this.m_Tree.SelectedValue) == false && TreeUtils.ContainsHierarchy(this.m_Tree.SelectedValue))
            {
                l_valid = false;
                this.AddMessage(a_message, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.Warning);
            }
            return l_valid;
        }
        #endregion
    }

}
