/*
 * Builds the unit-hierarchy screens: an editor for one hierarchy's unit tree, a navigation host
 * that switches between the screens, and a search list of hierarchies. Screens move between each
 * other by filling a QueryArgNavigation with a Key, a CommandName and string Params and passing it
 * to MoveNext, and the receiving screen reads those Params in InitHierarchyControl. The editor
 * changes its buttons by mode: with AddUsers set it shows only the add-person button, otherwise
 * the inherited edit panel and, when enabled in configuration, the add-subhierarchy button.
 * Claim-driven visibility and restrictions are registered in each OnInit.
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
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyBase;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.Resources;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.Unit;
using Hierarchy.ServiceLayer;
using RentaRel.Framework.Log;
using Hierarchy.ServiceLayer.Utils;
using Hierarchy.DomainModel;
using static Hierarchy.DomainModel.DomainEvents;
using Hierarchy.DomainModel.Events;
using Hierarchy.DomainModel.Events.UnitHierarchyEvents;
using System.Configuration;



namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyUnit
{
    using UnitType = System.Web.UI.WebControls.UnitType;
	public class HierarchyUnitEdit : HierarchyBaseEdit<Hierarchy.DomainModel.Unit> 
	{
		/// <summary>
		/// Defaults to false when nothing is stored; the stored bool is read back through ToString
		/// and Boolean.TryParse, so "True"/"False" round-trip.
		/// </summary>
		public bool AddUsers
		{
			set { this.ViewState["ADD_USERS"] = value; }
			get
			{
                bool l_value;
                if (this.ViewState["ADD_USERS"] != null && Boolean.TryParse(this.ViewState["ADD_USERS"].ToString(), out l_value) == true)
                {
                    return l_value;
                }
                else
                {
                    return false;
                }
			}
		}
        /// <summary>
        /// Both buttons are created in the constructor but only placed in the page in AddButtons;
        /// their Load handlers set visibility on every request.
        /// </summary>
        private readonly Button m_addPerson;
        private readonly ImageButton m_addSubhierarchy;
        /// <summary>
        /// Resolved through ObjectBuilder on every access; the control keeps no reference of its
        /// own.
        /// </summary>
        private static IUnitServices UnitService
        {
            get { return ObjectBuilder.GetInstance<IUnitServices>(); }
        }
        /// <summary>
        /// Read from appSettings on every access; a missing key or any value that is not a boolean
        /// yields false, so the feature stays off unless explicitly set to true.
        /// </summary>
        private static Boolean SubhierarchyEnabled
        {
            get
            {
                Boolean l_value;
                return Boolean.TryParse(ConfigurationManager.AppSettings["SUBHIERARCHY_ENABLED"], out l_value) && l_value;
            }
        }

        /// <summary>
        /// Handlers are wired here, before the buttons join the control tree, so their Load and
        /// Click events are already hooked when AddButtons adds them.
        /// </summary>
        public HierarchyUnitEdit()
        {
            this.m_addPerson = new Button();
            this.m_addSubhierarchy = new ImageButton();

            this.m_addPerson.Load +=new EventHandler(m_addPerson_Load);
            this.m_addPerson.Click +=new EventHandler(m_addPerson_Click);
            this.m_addSubhierarchy.Load += new EventHandler(m_addSubhierarchy_Load);
            this.m_addSubhierarchy.Click += new ImageClickEventHandler(m_addSubhierarchy_Click);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Ties this control's TreeRoot property to the VIP_HUNT_LCL_EDT claim, evaluated as a
            // unit restriction.
            ClaimDrivenModifier.AddControlToModify(this.ClientID, "TreeRoot", new ClaimsDrivenModifierExpression("VIP_HUNT_LCL_EDT", ExpressionType.ClaimUnitRestriction));
        }

		protected override void m_publish_Click(object sender, EventArgs e)
		{
			base.m_publish_Click(sender, e);
		}
        private void PublishSuccess(UnitHierarchyPublishedEvent a_hierarchyPublishedEvent)
        {
            this.EditedHierarchy.Published = true;
        }
		/// <summary>
		/// The add-person button goes into the supplied cell, but the subhierarchy button goes into
		/// the inherited m_edit container, so hiding m_edit also hides it.
		/// </summary>
		protected override void AddButtons(TableCell a_cell)
		{
            this.m_addPerson.Text = PolishResources.AddPerson;
            this.m_addPerson.CssClass = ButtonStyle;
            this.m_addSubhierarchy.AlternateText = PolishResources.AddHierarchyUnit;
            this.m_addSubhierarchy.CssClass = "CSS_ButtonHierarchy";
            this.m_addSubhierarchy.ImageUrl = "~/Css/WebBlue/Layout/Images/empty.png";
            a_cell.Controls.Add(this.m_addPerson);
            if (SubhierarchyEnabled)
            {
                this.m_edit.Controls.Add(this.m_addSubhierarchy);
            }
		}
		/// <summary>
		/// AddUsers changes only when the AddUsers param is present; a value such as "yes" fails
		/// TryParse and yields false, and without the param the ViewState value from earlier
		/// requests is kept.
		/// </summary>
		protected override void InitHierarchyControl(QueryArgNavigation a_navigation)
		{
			this.m_defineStructureTypeInfo.Text = PolishResources.UnitsTree;
			if (a_navigation.Params.ContainsKey("AddUsers"))
			{
                Boolean l_value;
                this.AddUsers = Boolean.TryParse(a_navigation.Params["AddUsers"], out l_value) && l_value == true;
			}
		}
       
		/// <summary>
		/// The target hierarchy defaults to the edited one; when the selected node resolves to an
		/// item, its own hierarchy id and the unit id are sent instead. Navigation still happens if
		/// the lookup returns null, just without UnitId.
		/// </summary>
		protected override void m_addRelation_Click(object sender, EventArgs e)
		{
            if (this.CheckIfSelectedTreeItemIsNotUnderHierarchyAndNotHierarchyItself())
            {
                QueryArgNavigation l_arg = new QueryArgNavigation();
                l_arg.Key = "UnitSearch";
                l_arg.CommandName = "UnitSearch";
                String l_hierarchyId = this.EditedHierarchyId.ToString();
                String l_message = PolishResources.AddRelationError;
                DomainModelEvents.DomainEvent l_eventMessage = new DomainModelEvents.DomainEvent();
                // The success or failure message is raised only when a node is selected; with no
                // selection the code navigates silently.
                if (this.m_Tree.SelectedNode != null && String.IsNullOrEmpty(this.m_Tree.SelectedNode.Id) == false)
                {
                    // TreeUtils.GetId turns the node id into the numeric id used for the item
                    // lookup.
                    Int32 l_id = TreeUtils.GetId(this.m_Tree.SelectedNode.Id);
                    var l_item = this.HierarchyService.GetHierarchyItem((Int32)this.EditedHierarchyId, l_id);
                    if (l_item != null)
                    {
                        l_hierarchyId = l_item.Hierarchy.Id.ToString();
                        l_arg.Params.Add("UnitId", l_id.ToString());
                        l_message = PolishResources.AddRelationSuccess;
                        this.SetMessageEvent(true, l_eventMessage, l_message);
                    }
                    else
                    {
                        this.SetMessageEvent(false, l_eventMessage, l_message);
                    }
                    l_eventMessage.RaiseMessage();
                }
                l_arg.Params.Add("HierarchyId", l_hierarchyId);
                l_arg.Params.Add("AddUnit", Boolean.TrueString);
                this.MoveNext(l_arg);
            }
		}

		/// <summary>
		/// Passes the raw selected node id as ItemId, unparsed, so the receiving screen gets the
		/// full tree id.
		/// </summary>
		protected override void m_changeParent_Click(object sender, EventArgs e)
		{
            if (this.CheckIfTreeItemIsSelected() && this.CheckIfSelectedTreeItemIsNotUnderHierarchyAndNotHierarchyItself())
            {
                QueryArgNavigation l_arg = new QueryArgNavigation();
                l_arg.Key = "HierarchyUnitItemEdit";
                l_arg.CommandName = "HierarchyUnitItemEdit";
                l_arg.Params.Add("HierarchyId", this.EditedHierarchyId.ToString());
                l_arg.Params.Add("ItemId", this.m_Tree.SelectedNode.Id);
                this.MoveNext(l_arg);
			}
		}

		/// <summary>
		/// Three different warnings are possible: an empty or missing filter, no unit matching the
		/// text (or no hierarchy being edited), and a unit that exists but is not in this
		/// hierarchy.
		/// </summary>
		protected override void m_search_Click(object sender, EventArgs e)
		{
            if (this.m_treeSearchPanel.TreeFilter != null && String.IsNullOrEmpty(this.m_treeSearchPanel.TreeFilter.Text) == false)
            {
                IUnitServices l_service = HierarchyUnitEdit.UnitService;
                Int32 l_count;
                // The filter text is the only criterion passed and only the first match is used;
                // the total count goes unused.
                UnitDT l_unit = l_service.GetUnitsByParameters(null, null, this.m_treeSearchPanel.TreeFilter.Text, null, null, null, null, null, null, null, null, false, null, null, null, null, null, null, out l_count).FirstOrDefault();
                if (l_unit != null && this.EditedHierarchyId != null)
                {
                    var l_item = this.HierarchyService.GetHierarchyItem((Int32)this.EditedHierarchyId, l_unit.Id);
                    if (l_item != null)
                    {
                        // Setting SearchItem to the item's tree id is how the found unit is handed
                        // to the tree for selection.
                        this.SearchItem = l_item.TreeId;
                    }
                    else
                    {
                        this.AddMessage(PolishResources.SearchUnitHierarchyError, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.Warning);
                    }
                }
                else
                {
                    this.AddMessage(PolishResources.SearchUnitError, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.Warning);
                }
            }
            else
            {
                this.AddMessage(PolishResources.SearchParametersError, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.Warning);
            }
		}

        /// <summary>
        /// The unit id is the part of SelectedValue after the last '|': "a|42" gives LastIndexOf 1,
        /// Substring(2) = "42", id 42. With no '|' the index is -1 and the whole value is parsed; a
        /// non-numeric tail stops navigation.
        /// </summary>
        private void m_addPerson_Click(object sender, EventArgs e)
        {
            Int32 l_id = -1;
            if (this.CheckIfTreeItemIsSelected() && Int32.TryParse(this.m_Tree.SelectedValue.Substring(this.m_Tree.SelectedValue.LastIndexOf('|') + 1), out l_id))
            {
                QueryArgNavigation l_arg = new QueryArgNavigation();
                l_arg.Key = "PersonSearch";
                l_arg.CommandName = "PersonSearch";
                l_arg.Params.Add("HierarchyId", this.EditedHierarchyId.ToString());
                l_arg.Params.Add("UnitId", l_id.ToString());
                l_arg.Params.Add("AddUnit", Boolean.TrueString);
                this.MoveNext(l_arg);
            }
        }
        /// <summary>
        /// In add-users mode the edit panel is hidden and only the add-person button is shown; in
        /// normal mode the reverse.
        /// </summary>
        private void m_addPerson_Load(object sender, EventArgs e)
        {
            this.m_edit.Visible = !this.AddUsers;
            this.m_addPerson.Visible = this.AddUsers;
        }
        /// <summary>
        /// Shown only when a hierarchy is being edited, since the click sends EditedHierarchyId as
        /// HierarchyId.
        /// </summary>
        private void m_addSubhierarchy_Load(object sender, EventArgs e)
        {
            if (this.EditedHierarchyId != null)
            {
                this.m_addSubhierarchy.Visible = true;
            }
            else
            {
                this.m_addSubhierarchy.Visible = false;
            }
        }
        private void m_addSubhierarchy_Click(object sender, ImageClickEventArgs e)
        {
            if (this.CheckIfTreeItemIsSelected() && this.CheckIfSelectedTreeItemIsNotUnderHierarchyAndNotHierarchyItself())
            {
                QueryArgNavigation l_arg = new QueryArgNavigation();
                l_arg.Key = "HierarchySubhierarchySearch";
                l_arg.CommandName = "HierarchySubhierarchySearch";
                l_arg.Params.Add("HierarchyId", this.EditedHierarchyId.ToString());
                l_arg.Params.Add("AddSubhierarchy", Boolean.TrueString);
                // UnitId is added only when something is selected; otherwise the search opens with
                // just the hierarchy id.
                if (String.IsNullOrEmpty(this.m_Tree.SelectedValue) == false)
                {
                    l_arg.Params.Add("UnitId", TreeUtils.GetId(this.m_Tree.SelectedNode.Id).ToString());
                }
                this.MoveNext(l_arg);
            }
        }
	}

    /// <summary>
    /// Hosts a ControlNavigator holding the search, edit, unit search, item edit and subhierarchy
    /// search screens.
    /// </summary>
    [ToolboxData("<{0}:NavigationControl runat=server></{0}:NavigationControl>")]
    public class HierarchyUnitNavigationControl : WebControl, INamingContainer, IPageNavigator
    {
        protected ControlNavigator m_navigator;

        public HierarchyUnitNavigationControl()
            : base()
        {
            this.m_navigator = new ControlNavigator();
            this.m_navigator.MoveTo += new ControlNavigator.MoveToHandler(this.Navigator_MoveTo);
            this.m_navigator.MovePrev += new ControlNavigator.MovePrevHandler(Navigator_MovePrev);
            this.m_navigator.LoadControl += new EventHandler<RentaRel.Framework.Web.Core.Navigation.ControlEventArgs>(Navigator_LoadControl);
        }

        /// <summary>
        /// Whenever the navigator loads the hierarchy search screen, its new-hierarchy button is
        /// turned on.
        /// </summary>
        private void Navigator_LoadControl(object sender, RentaRel.Framework.Web.Core.Navigation.ControlEventArgs e)
        {
            HierarchyUnitSearch l_searchPage = e.Control as HierarchyUnitSearch;

            if (l_searchPage != null)
            {
                l_searchPage.ShowNewHierarchyButton = true;
            }
        }
        /// <summary>
        /// Both MoveTo and MovePrev return e.Key, so the destination is whatever Key the calling
        /// screen put on its QueryArgNavigation.
        /// </summary>
        private String Navigator_MoveTo(String a_strCurrentKey, ref QueryArgNavigation e)
        {
            return e.Key;
        }
        private String Navigator_MovePrev(String a_strCurrentKey, ref QueryArgNavigation e)
        {
            return e.Key;
        }
        /// <summary>
        /// Lays out a single-row table whose one cell, 30% of the table width, holds the navigator,
        /// then registers the screens with their captions.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Table l_layoutTable = new Table();
            l_layoutTable.Width = this.Width;
            l_layoutTable.CellSpacing = 0;
            l_layoutTable.CellPadding = 0;
            TableRow l_layoutMainRow = new TableRow();
            
            TableCell l_pageControlCell = new TableCell();
            l_pageControlCell.Width = new System.Web.UI.WebControls.Unit(30, UnitType.Percentage);
            l_pageControlCell.Controls.Add(this.m_navigator);
            this.m_navigator.NavigateControls.Add(new Common.VipNavigateControl<HierarchyUnitSearch>(PolishResources.HierarchyUnitListNavigator));

            this.m_navigator.NavigateControls.Add(new Common.VipNavigateControl<HierarchyUnitEdit>(PolishResources.HierarchyDetailsNavigator));
            this.m_navigator.NavigateControls.Add(new Common.VipNavigateControl<Unit.UnitSearch>(PolishResources.ChildUnitChoice));
            this.m_navigator.RemoveDataFromPrevPages = true;

            this.m_navigator.NavigateControls.Add(new Common.VipNavigateControl<HierarchyUnitItemEdit>(PolishResources.ParentUnitChoice));
            this.m_navigator.NavigateControls.Add(new Common.VipNavigateControl<HierarchySubhierarchySearch>(PolishResources.SubHierarchyUnitListNavigator));
            l_layoutMainRow.Cells.Add(l_pageControlCell);
            l_layoutTable.Rows.Add(l_layoutMainRow);

            this.Controls.Add(l_layoutTable);
        }
        public INavigator Navigator { get { return this.m_navigator; } }
    }

	/// <summary>
	/// Lists hierarchies and opens the chosen one in HierarchyUnitEdit, in editable or read-only
	/// form; in choose mode a single choose button replaces the edit buttons.
	/// </summary>
	public  class HierarchyUnitSearch : HierarchyBaseSearch<Hierarchy.DomainModel.Unit>
	{
		protected Button m_choose;
        /// <summary>
        /// m_choose exists only after this runs, and OnInit uses it after base.OnInit, so this must
        /// have run by then.
        /// </summary>
        protected override void AddButtons(System.Web.UI.Control a_container)
		{
			this.m_choose = new Button();
			this.m_choose.ID = "m_choose";
			this.m_choose.Text = PolishResources.Choose;
            this.m_choose.Visible = true;
			this.m_choose.CssClass = "CSS_Button";
			a_container.Controls.Add(this.m_choose);
		}
		/// <summary>
		/// Only the presence of ChooseButton matters; its value is ignored, and it switches the
		/// screen into choose mode.
		/// </summary>
		protected override void InitHierarchyControl(QueryArgNavigation a_NavigationArg)
		{
			if (a_NavigationArg.Params.ContainsKey("ChooseButton"))
			{
                this.ControlState.EditButtonsVisible = false;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
		}

		/// <summary>
		/// Edit and Show differ only in HierarchyEditable ("true" vs "false"); both use the first
		/// selected grid value as ID.
		/// </summary>
		protected override void m_Edit_Click(object sender, EventArgs e)
		{
            if (this.m_searchPanel.IsRowSelected())
            {
                QueryArgNavigation l_arg = new QueryArgNavigation();
                l_arg.Key = "HierarchyUnitEdit";
                l_arg.CommandName = "HierarchyUnitEdit";
                l_arg.Params.Add("ID", this.m_searchPanel.ResultGrid.SelectedValues[0]);
                l_arg.Params.Add("HierarchyEditable", "true");
                this.MoveNext(l_arg);
            }
		}

		/// <summary>
		/// An empty ID is what marks the edit screen as a new hierarchy here; no row selection is
		/// required.
		/// </summary>
		protected override void m_New_Click(object sender, EventArgs e)
		{
            QueryArgNavigation l_arg = new QueryArgNavigation();
            l_arg.Key = "HierarchyUnitEdit";
            l_arg.CommandName = "HierarchyUnitEdit";
			l_arg.Params.Add("ID", "");
            l_arg.Params.Add("HierarchyEditable", "true");
            this.MoveNext(l_arg);
		}

		protected override void m_Show_Click(object sender, EventArgs e)
		{
            if (this.m_searchPanel.IsRowSelected())
            {
                QueryArgNavigation l_arg = new QueryArgNavigation();
                l_arg.Key = "HierarchyUnitEdit";
                l_arg.CommandName = "HierarchyUnitEdit";
                l_arg.Params.Add("ID", this.m_searchPanel.ResultGrid.SelectedValues[0]);
                l_arg.Params.Add("HierarchyEditable", "false");
                this.MoveNext(l_arg);
            }
		}

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.m_choose.Click += new EventHandler(m_choose_Click);
            this.m_choose.Load += new EventHandler(m_choose_Load);
            // New and Delete visibility follow the VIP_HUNT_EDT claim value, and this control's
            // RestrictHierarchies follows VIP_HUNT_LCL_EDT as a hierarchy restriction.
            ClaimDrivenModifier.AddControlToModify(this.m_New.ClientID, "Visible", new ClaimsDrivenModifierExpression("VIP_HUNT_EDT", ExpressionType.ClaimValue));
            ClaimDrivenModifier.AddControlToModify(this.m_Delete.ClientID, "Visible", new ClaimsDrivenModifierExpression("VIP_HUNT_EDT", ExpressionType.ClaimValue));
            ClaimDrivenModifier.AddControlToModify(this.ClientID, "RestrictHierarchies", new ClaimsDrivenModifierExpression("VIP_HUNT_LCL_EDT", ExpressionType.ClaimHierarchyRestriction));
        }
        /// <summary>
        /// Sends AddUsers as Boolean.TrueString ("True"), the param name
        /// HierarchyUnitEdit.InitHierarchyControl parses into its AddUsers mode.
        /// </summary>
        private void m_choose_Click(object sender, EventArgs e)
        {
            if (this.m_searchPanel.IsRowSelected())
            {
                QueryArgNavigation l_arg = new QueryArgNavigation();
                l_arg.Key = "WorkPlaceEdit";
                l_arg.Params.Add("ID", this.m_searchPanel.ResultGrid.SelectedValues[0]);
                l_arg.Params.Add("AddUsers", Boolean.TrueString);
                this.MoveNext(l_arg);
            }
        }
        /// <summary>
        /// Runs on every load, so the choose button and the edit controls always show opposite
        /// states driven by EditButtonsVisible.
        /// </summary>
        private void m_choose_Load(object sender, EventArgs e)
        {
            this.m_choose.Visible = !this.ControlState.EditButtonsVisible;
            this.m_editButonPanel.Visible = this.ControlState.EditButtonsVisible;
            this.m_New.Visible = this.ControlState.EditButtonsVisible;
        }
    }

}
