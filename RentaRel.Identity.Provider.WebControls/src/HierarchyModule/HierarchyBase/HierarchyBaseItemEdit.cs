/*
 * Provides an abstract web control that lets a user pick a new superior for one element of a
 * hierarchy and save the move. InitControl reads the hierarchy and item ids from the navigation
 * parameters on the first request and keeps them in view state, while the loaded hierarchy is
 * fetched again when needed because it is not persisted. The tree asks for its nodes through
 * m_Tree_Refresh, which hides the edited element. Saving goes through m_addParent_Click, which
 * calls the hierarchy service inside domain-event scopes and then navigates back. Subclasses
 * supply search handling, extra buttons, tree setup and button visibility.
 */
namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyBase
{
    using Unit = System.Web.UI.WebControls.Unit;
    using System;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using RentaRel.Framework;
    using Common;
    using RentaRel.Framework.Web.WebControls;
    using System.Collections.ObjectModel;
    using Hierarchy.ServiceLayer.Utils;
    using Hierarchy.ServiceLayer;
    using RentaRel.Framework.Web.Core.WebControls;
    using RentaRel.Framework.Web.Core.Navigation;
    using Hierarchy.DomainModel;

    /// <summary>
    /// T is the element type, constrained to HierarchyElement&lt;T&gt;, and fixes which
    /// IHierarchyServices&lt;T&gt; the control resolves.
    /// </summary>
    public abstract class HierarchyBaseItemEdit<T> : ScriptedMessageControl where T : HierarchyElement<T>
    {
        protected Button m_addParent;
        private Button m_back;
        protected TreeViewControl m_Tree;
        protected HierarchySearchPanel m_treeSearchPanel;
        protected Label m_defineStructureTypeInfo;
        /// <summary>
        /// View-state keys; the hierarchy and item keys are also the navigation parameter names
        /// that InitControl reads.
        /// </summary>
        private readonly string m_hierarchyKey = "HierarchyId";
        private readonly string m_itemKey = "ItemId";
        private readonly string m_treeKey = "TreePath";

        /// <summary>
        /// Callbacks registered with DomainEvents during a save; the constructor sets them to add
        /// an error or a save-completed message, and subclasses may replace them.
        /// </summary>
        protected Action ActionSuccess;
        protected Action Error;

        protected HierarchyBaseItemEdit()
            : base()
        {
            m_back = new Button();
            m_addParent = new Button();
            m_Tree = new TreeViewControl();
            m_treeSearchPanel = new HierarchySearchPanel();
            m_defineStructureTypeInfo = new Label();
            m_defineStructureTypeInfo.Text = HierarchyModule.Resources.PolishResources.DefineTree;
            this.Error = () => AddMessage(HierarchyModule.Resources.PolishResources.ErrorOccured, VALIDATOR_TYPE.ERROR);
            this.ActionSuccess = () => AddMessage(HierarchyModule.Resources.PolishResources.SaveCompleted, VALIDATOR_TYPE.INFORMATION);

            // Default CSS classes; the button class is read in CreateChildControls, so any change
            // must come before the child controls are built.
            this.LabelStyle = "CSS_Label";
            this.ButtonStyle = "CSS_Button";
            this.TextBoxStyle = "CSS_TextBox";
            this.CheckBoxStyle = "CSS_CheckBox";
        }

        #region Properties
        public string ButtonStyle
        {
            get;
            set;
        }

        public string CheckBoxStyle
        {
            get;
            set;
        }

        /// <summary>
        /// Kept in view state so it survives postbacks; a missing entry reads as null, not zero.
        /// </summary>
        public int? EditedHierarchyId
        {
            get
            {
                return ViewState[m_hierarchyKey] != null ? (int)ViewState[m_hierarchyKey] : (int?)null;
            }
            set
            {
                ViewState[m_hierarchyKey] = value;
            }
        }
        public string EditedItemId
        {
            get
            {
                return ViewState[m_itemKey] != null ? ViewState[m_itemKey].ToString() : null;
            }
            set
            {
                ViewState[m_itemKey] = value;
            }
        }
        /// <summary>
        /// Not kept in view state: UploadEditedHierarchy fills it on the first request and on each
        /// tree refresh, so on other postbacks it may be null.
        /// </summary>
        public HierarchyDT EditedUnitHierarchy
        {
            get;
            set;
        }

        /// <summary>
        /// Resolved from ObjectBuilder on each access rather than cached in a field.
        /// </summary>
        public IHierarchyServices<T> HierarchyService
        {
            get
            {
                return (ObjectBuilder.GetInstance<IHierarchyServices<T>>());
            }
        }
        public string LabelStyle
        {
            get;
            set;
        }
        public string TextBoxStyle
        {
            get;
            set;
        }
        /// <summary>
        /// Returns an empty string, not null, when nothing is stored; OnPreRender uses a non-empty
        /// value to reselect a tree node.
        /// </summary>
        protected string TreePath
        {
            get
            {
                return ViewState[m_treeKey] != null ? ViewState[m_treeKey].ToString() : "";
            }
            set
            {
                ViewState[m_treeKey] = value;
            }
        }
        #endregion

        #region Method
        #region abstract
        protected abstract void m_search_Click(object sender, EventArgs e);
        protected abstract void AddButtons(TableCell a_cell);
        protected abstract void InitHierarchyControl(QueryArgNavigation a_argNAvigation);
        protected abstract void SetButtonVisibility();
        #endregion

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            Table table1 = new Table();
            table1.Width = Unit.Percentage(100);
            table1.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            table1.CellSpacing = 0;
            table1.CellPadding = 4;
            TableRow row1 = new TableRow();
            TableCell cell = new TableCell();
            cell.Width = Unit.Percentage(15);
            cell.Text = HierarchyModule.Resources.PolishResources.ChooseItemSuperior;
            cell.CssClass = LabelStyle;
            row1.Cells.Add(cell);
            row1 = new TableRow();
            cell = new TableCell();
            cell.Width = Unit.Percentage(85);
            cell.ColumnSpan = 3;
            cell.Controls.Add(m_treeSearchPanel);
            row1.Cells.Add(cell);
            table1.Rows.Add(row1);

            row1 = new TableRow();
            cell = new TableCell();
            cell.Width = Unit.Percentage(100);
            cell.ColumnSpan = 3;
            cell.CssClass = "CSS_LabelTitle";
            cell.Controls.Add(m_defineStructureTypeInfo);
            row1.Cells.Add(cell);
            table1.Rows.Add(row1);

            row1 = new TableRow();
            cell = new TableCell();
            cell.Width = Unit.Percentage(100);
            cell.ColumnSpan = 3;
            m_Tree.Visible = true;
            m_Tree.TreeHeight = 200;
            cell.Controls.Add(m_Tree);
            row1.Cells.Add(cell);
            table1.Rows.Add(row1);


            row1 = new TableRow();

            cell = new TableCell();
            cell.Width = Unit.Percentage(100);
            cell.ColumnSpan = 3;
            cell.Style.Add(HtmlTextWriterStyle.TextAlign, "right");
            m_back.Text = HierarchyModule.Resources.PolishResources.Back;
            m_back.Click += new EventHandler(m_back_Click);
            m_back.CssClass = this.ButtonStyle;
            cell.Controls.Add(m_back);
            m_addParent.Text = HierarchyModule.Resources.PolishResources.SaveChanges;
            m_addParent.Click += new EventHandler(m_addParent_Click);
            m_addParent.CssClass = this.ButtonStyle;
            cell.Controls.Add(m_addParent);
            // The search button is wired to the subclass's m_search_Click, and AddButtons then
            // lets the subclass append its own controls after Back and Save in the same
            // right-aligned cell.
            m_treeSearchPanel.SearchButton.Click += new EventHandler(this.m_search_Click);
            AddButtons(cell);
            row1.Cells.Add(cell);
            table1.Rows.Add(row1);

            // Adding at Controls.Count appends the table after any children the base class
            // created.
            this.Controls.AddAt(this.Controls.Count, table1);
        }

        public override void InitControl(QueryArgNavigation a_NavigationArg)
        {
            base.InitControl(a_NavigationArg);
            // Navigation parameters are applied only on the first request; on postbacks the ids
            // come back from view state.
            if (this.Page.IsPostBack == true)
                return;
            InitHierarchyControl(a_NavigationArg);
            if (a_NavigationArg.Params.ContainsKey(m_hierarchyKey))
            {
                int intValue;
                // A value that is not an integer leaves EditedHierarchyId null, which later makes
                // the tree come back empty.
                EditedHierarchyId = int.TryParse(a_NavigationArg.Params[m_hierarchyKey], out intValue) ? intValue : (int?)null;
            }
            if (a_NavigationArg.Params.ContainsKey(m_itemKey))
                EditedItemId = a_NavigationArg.Params[m_itemKey];
            UploadEditedHierarchy();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Event handlers are not persisted between requests, so the refresh handler is
            // attached again on every load.
            this.m_Tree.Refresh += new TreeViewRefreshHandler(m_Tree_Refresh);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            SetButtonVisibility();

            // Restores the remembered path only when the tree has no selection of its own, so a
            // choice made on this request wins.
            if (String.IsNullOrEmpty(this.TreePath) == false && String.IsNullOrEmpty(this.m_Tree.SelectedValue))
            {
                this.m_Tree.SetSelectedValue(TreePath);
            }
        }

        protected bool IsItemSelected()
        {
            var isSelected = true;
            // Shows a warning and returns false when no node is chosen, letting callers stop
            // before saving.
            if (string.IsNullOrEmpty(m_Tree.SelectedValue))
            {
                isSelected = false;
                this.AddMessage(HierarchyModule.Resources.PolishResources.UnitNoSelected, VALIDATOR_TYPE.WARNING);
            }
            return isSelected;
        }
        #endregion
        #region Events

        private void m_back_Click(object sender, EventArgs e)
        {
            MovePrev(new QueryArgNavigation());
        }

        private void m_addParent_Click(object sender, EventArgs e)
        {


            if (IsItemSelected())
            {
                // The success and error callbacks are registered only for the lifetime of these
                // using blocks, so messages raised by the service during this save are handled by
                // this control.
                using (DomainEvents.ActionSuccess.Register(ActionSuccess))
                {

                    using (DomainEvents.Error.Register(Error))
                    {
                        // TreeUtils.GetId turns the selected node id into a numeric parent id;
                        // IsItemSelected has already passed, so SelectedValue is non-empty here.
                        int? parent = !String.IsNullOrEmpty(m_Tree.SelectedValue) ? (int?)TreeUtils.GetId(m_Tree.SelectedNode.Id) : null;

                        // A unit is moved with ChangeItemInHierarchy, which takes a nullable
                        // parent; any other element is treated as a subhierarchy and moved only
                        // when a parent exists. Each cast of EditedHierarchyId throws
                        // InvalidOperationException if it is null.
                        if (TreeUtils.IsUnit(this.EditedItemId))
                        {
                            HierarchyService.ChangeItemInHierarchy((int)EditedHierarchyId, parent, TreeUtils.GetId(EditedItemId));
                        }
                        else
                        {
                            if (parent != null)
                                HierarchyService.ChangeSubhierarachyInHierarchy((int)EditedHierarchyId, (int)parent, TreeUtils.GetId(EditedItemId));
                        }
                    }
                }
                // Navigation back happens after the service call, whether the service reported
                // success or an error.
                MovePrev(new QueryArgNavigation());

            }
        }

        /// <summary>
        /// Supplies child nodes to the tree: a_bSource true asks for the top level, otherwise for
        /// the children of a_strCurentID. An empty collection is returned when no hierarchy is
        /// being edited.
        /// </summary>
        private void m_Tree_Refresh(bool a_bSource, string a_strCurentID, Collection<string> a_lstPath, out Collection<ITreeViewItem> a_lstChildren)
        {
            Collection<ITreeViewItem> lstChildren = new Collection<ITreeViewItem>();
            if (EditedHierarchyId != null)
            {
                // Reloaded here because EditedUnitHierarchy does not survive postbacks.
                UploadEditedHierarchy();
                if (a_bSource == true)
                {
                    foreach (var item in EditedUnitHierarchy.Roots)
                    {
                        // The edited element is left out so it cannot be chosen as its own
                        // superior; since it never appears as a node, its subtree cannot be
                        // expanded either.
                        if (item.TreeId != EditedItemId)
                        {
                            TreeViewControlItem temp = new TreeViewControlItem();
                            temp.Id = item.TreeId;
                            temp.Text = item.DisplayName;
                            // Marks the node expandable from its count, e.g. SubordinatesCount 3
                            // gives an expandable node and 0 gives a leaf.
                            temp.HasChildren = item.SubordinatesCount > 0;
                            temp.Expanded = true;
                            lstChildren.Add(temp);
                        }
                    }
                }
                else
                {
                    // A unit id expands to that item's subordinates within the edited hierarchy;
                    // any other id is read as a hierarchy id, whose roots become the children.
                    var temp = TreeUtils.IsUnit(a_strCurentID) ? HierarchyService.GetHierarchyItem((int)EditedHierarchyId, TreeUtils.GetId(a_strCurentID)).Subordinates : HierarchyService.GetHierarchyById(TreeUtils.GetId(a_strCurentID)).Roots;
                    foreach (var item in temp)
                    {
                        if (item.TreeId != EditedItemId)
                        {
                            TreeViewControlItem item2 = new TreeViewControlItem();
                            item2.Id = item.TreeId;
                            item2.Text = item.DisplayName;
                            item2.HasChildren = item.SubordinatesCount > 0;
                            item2.Expanded = true;
                            lstChildren.Add(item2);
                        }
                    }
                }
            }

            a_lstChildren = lstChildren;
        }

        private void UploadEditedHierarchy()
        {
            // Does nothing when no hierarchy id is known, leaving EditedUnitHierarchy as it was.
            if (EditedHierarchyId != null)
                EditedUnitHierarchy = HierarchyService.GetHierarchyById((int)EditedHierarchyId);
        }
        #endregion
    }
}
