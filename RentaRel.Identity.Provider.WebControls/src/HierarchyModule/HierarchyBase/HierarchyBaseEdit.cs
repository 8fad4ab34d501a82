/*
 * Provides the base edit screen for a hierarchy of type T. The screen has a name row with a
 * save/rename button, then a search panel, a lazily expanded tree, unit operation buttons and
 * publish/activate/deactivate/back buttons. On first load, InitControl reads navigation params
 * (ID, HierarchyEditable, add results) into ViewState-backed properties and fills the name; OnLoad
 * then restores name, id and tree selection from ControlState on each request. Click handlers call
 * IHierarchyServices<T> and queue their outcome as a message callback on a DomainEvent that is
 * raised at the end of the handler. Load handlers set each control's visibility from
 * EditedHierarchyId, ReadOnly and the cached hierarchy's Published and Activated flags, and
 * OnPreRender re-applies visibility, binds the confirm dialogs and restores the tree selection
 * after a click.
 */
#region uses

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.Resources;
using RentaRel.Identity.Provider.WebControls.Utility;
using Hierarchy.DomainModel;
using Hierarchy.ServiceLayer;
using Hierarchy.ServiceLayer.Utils;

#endregion uses

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyBase
{
    using Unit = System.Web.UI.WebControls.Unit;
    using UnitType = System.Web.UI.WebControls.UnitType;
    /// <summary>
    /// Subclasses fix T to a concrete hierarchy element type and supply the add-relation, search
    /// and change-parent click handlers, any extra buttons, and their own first-load setup through
    /// the abstract members below.
    /// </summary>
    public abstract class HierarchyBaseEdit<T> : ClaimDrivenControl, IControlState<StateItemHierarchy>
        where T : HierarchyElement<T>
    {
        #region private controls

        private readonly Button m_activate;
        private readonly ImageButton m_addRelation;
        private readonly ImageButton m_changeParent;
        private readonly ImageButton m_deleteRelation;
        private readonly Button m_back;
        private readonly Button m_changeName;
        protected DialogBoxControl m_confirmDelete;
        protected DialogBoxControl m_confirmPublish;
        /// <summary>
        /// Backing field for ControlState; it stays null until the getter first creates it.
        /// </summary>
        private StateItemHierarchy m_controlState;
        private readonly Button m_deactivate;
        protected Panel m_edit;
        protected Label m_defineStructureTypeInfo;
        /// <summary>
        /// Cache for EditedHierarchy, loaded on first access; setting it to null makes the next
        /// access reload it from the service.
        /// </summary>
        private HierarchyDT m_hierarchy;
        private readonly TextBox m_name;
        private readonly Button m_publish;
        protected TreeViewControl m_Tree;
        protected Panel m_treePanel;
        protected HierarchySearchPanel m_treeSearchPanel;
        #endregion private controls

        #region abstract members

        /// <summary>
        /// Called from CreateModifierButtonsCell after the add, delete and change-parent buttons
        /// are placed, so subclass buttons follow them in the same left-aligned cell.
        /// </summary>
        protected abstract void AddButtons(TableCell a_cell);
        /// <summary>
        /// Called only on the first, non-postback request, before the navigation params are read,
        /// so anything it sets can still be overridden by those params.
        /// </summary>
        protected abstract void InitHierarchyControl(QueryArgNavigation a_navigation);
        /// <summary>
        /// Wired to m_addRelation.Click in OnInit; a subclass can use CheckIfTreeItemIsSelected and
        /// the other Check methods to validate the tree selection first.
        /// </summary>
        protected abstract void m_addRelation_Click(object sender, EventArgs e);
        protected abstract void m_search_Click(object sender, EventArgs e);
        protected abstract void m_changeParent_Click(object sender, EventArgs e);

        #endregion abstract members

        #region render on page

        /// <summary>
        /// CSS class names applied when the child controls are built; RegisterStyles sets the
        /// defaults in the constructor, so a value assigned before CreateChildControls replaces
        /// them.
        /// </summary>
        public string ButtonStyle { get; set; }
        public string CheckBoxStyle { get; set; }

        /// <summary>
        /// Never returns null: the getter creates an empty StateItemHierarchy on first use, so
        /// callers can read and write its members directly.
        /// </summary>
        public StateItemHierarchy ControlState
        {
            get
            {
                if (m_controlState == null)
                {
                    m_controlState = new StateItemHierarchy();
                }

                return m_controlState;
            }
            set => m_controlState = value;
        }

        public string LabelStyle { get; set; }

        public string TextBoxStyle { get; set; }

        /// <summary>
        /// When greater than zero, the tree's first level is the subordinates of the item with this
        /// id instead of the hierarchy's roots.
        /// </summary>
        public int TreeRoot { get; set; }

        #endregion render on page

        #region constructors

        /// <summary>
        /// All child controls are created once here so the readonly fields are set before OnInit
        /// wires their events; the dialogs use postbacks so that confirming them raises the
        /// server-side Click of the bound button.
        /// </summary>
        protected HierarchyBaseEdit()
        {
            m_name = new TextBox();
            m_addRelation = new ImageButton();
            m_deleteRelation = new ImageButton();
            m_publish = new Button();
            m_activate = new Button();
            m_deactivate = new Button();
            m_back = new Button();
            m_changeName = new Button();
            m_treeSearchPanel = new HierarchySearchPanel();
            m_Tree = new TreeViewControl();
            m_changeParent = new ImageButton();
            m_edit = new Panel();
            m_confirmPublish = new DialogBoxControl {UsePostBack = true};
            m_confirmDelete = new DialogBoxControl {UsePostBack = true};
            m_treePanel = new Panel();
            m_defineStructureTypeInfo = new Label();
            m_defineStructureTypeInfo.Text = PolishResources.DefineTree;

            RegisterStyles();
        }

        #endregion constructors

        #region events fired by the sub-controls

        /// <summary>
        /// Builds the two layout tables in order: the name row first, then the search, tree and
        /// button rows.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            Controls.Add(CreateTableForChangingHierarchyName());
            Controls.Add(CreateTableForUnitOperations());
        }

        /// <summary>
        /// On postback this returns right after the base call, so the params are only read on the
        /// first request and later requests rely on ViewState and ControlState.
        /// </summary>
        public override void InitControl(QueryArgNavigation a_NavigationArg)
        {
            base.InitControl(a_NavigationArg);

            if (Page.IsPostBack)
            {
                return;
            }

            InitHierarchyControl(a_NavigationArg);

            // Collects the result message from the params and shows it only once, after the loop,
            // through RaiseMessage.
            var actionMessage = new DomainModelEvents.DomainEvent();
            foreach (var paramValuePair in a_NavigationArg.Params)
            {
                switch (paramValuePair.Key)
                {
                    case "HierarchyEditable":

                        // The param means "editable", so ReadOnly is its inverse: "false" gives
                        // ReadOnly true, "true" gives false, and text that does not parse as a
                        // bool leaves the control editable.
                        ReadOnly = bool.TryParse(paramValuePair.Value, out var editable) ? !editable : false;

                        break;

                    case "ID":

                        // A value that is not an integer clears the id, which puts the control
                        // into create mode (no tree, Save button text).
                        EditedHierarchyId = int.TryParse(paramValuePair.Value, out var id) ? id : (int?)null;

                        break;

                    // Both result keys share one handler, which turns the text "True" into a
                    // success message and any other value into an error message.
                    case "AddRelationResult":

                    case "AddUnitResult":

                        SetAddRelationResultMessage(actionMessage, paramValuePair.Value);

                        break;

                }
            }

            actionMessage.RaiseMessage();

            // Must come after the ID param is read, since FillControls loads the hierarchy by
            // EditedHierarchyId.
            FillControls();
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            m_changeName.Click += m_changeName_Click;
            m_treeSearchPanel.SearchButton.Click += m_search_Click;
            m_Tree.Refresh += m_Tree_Refresh;
            m_back.Click += m_back_Click;
            m_addRelation.Click += m_addRelation_Click;
            m_deleteRelation.Click += m_deleteRelation_Click;
            m_changeParent.Click += m_changeParent_Click;
            m_publish.Click += m_publish_Click;
            m_activate.Click += m_activate_Click;
            m_deactivate.Click += m_deactivate_Click;
            m_name.Load += m_name_Load;
            m_changeName.Load += m_changeName_Load;
            m_addRelation.Load += m_addRelation_Load;
            m_publish.Load += m_publish_Load;
            m_activate.Load += m_activate_Load;
            m_deactivate.Load += m_deactivate_Load;
            m_deleteRelation.Load += m_deleteRelation_Load;
            m_changeParent.Load += m_changeParent_Load;
            m_treeSearchPanel.SearchPanel.Load += m_searchPanel_Load;
            m_treePanel.Load += m_treePanel_Load;

            // Registers the Check(text,length) client function during OnInit so it is available to
            // any element on the page.
            RegisterCheckScript();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Runs on every request, including postbacks, so the restored id and name are in place
            // before the child Load handlers and any click handler run.
            LoadSavedValues();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // This runs after every Load handler and every click handler, so it sees the state a
            // click has just changed. It only ever sets buttons visible, and it does nothing in
            // read-only mode, so the hiding done by the Load handlers stays in effect.
            SetButonVisibility();

            // Done here because ClientID values are final only once the controls sit in the page
            // tree.
            SetConfirmBinding();

            // A search term is consumed once: the tree selection is moved to the path the service
            // returns for it, then SearchItem is cleared so later requests do not repeat the
            // search.
            if (!string.IsNullOrEmpty(SearchItem))
            {
                if (EditedHierarchyId.HasValue)
                {
                    m_Tree.SetSelectedValue(HierarchyService.GetHierarchySelectionPath(EditedHierarchyId.Value, SearchItem));
                    SearchItem = string.Empty;
                }
            }

            // Restores a saved selection only when the tree has none of its own, for example after
            // a delete moved TreeSelectedItem to the parent node.
            if (!string.IsNullOrEmpty(ControlState.TreeSelectedItem))
                if (!string.IsNullOrEmpty(m_Tree.SelectedValue) == false)
                {
                    if (EditedHierarchyId.HasValue)
                        m_Tree.SetSelectedValue(HierarchyService.GetHierarchySelectionPath(EditedHierarchyId.Value, ControlState.TreeSelectedItem));
                }

            // The same button saves a new hierarchy when there is no id and renames the existing
            // one otherwise.
            m_changeName.Text = EditedHierarchyId.HasValue ? PolishResources.ChangeName : PolishResources.Save;

        }

        /// <summary>
        /// Shows only one state button: published and activated gives Deactivate, published and not
        /// activated (false or null) gives Activate, and not published gives Publish.
        /// </summary>
        private void SetButonVisibility()
        {
            if (EditedHierarchyId.HasValue && !ReadOnly && EditedHierarchy != null)
            {
                m_addRelation.Visible = true;
                m_changeParent.Visible = true;

                var published = EditedHierarchy.Published.HasValue && EditedHierarchy.Published.Value;
                var activated = EditedHierarchy.Activated.HasValue && EditedHierarchy.Activated.Value;

                m_deactivate.Visible = published && activated;
                m_activate.Visible = published && !activated;
                m_publish.Visible = !published;
            }
        }

        /// <summary>
        /// Copies the name, id and selected node id into ControlState; with no selected node or an
        /// empty node id the saved selection is cleared instead of kept from an earlier request.
        /// </summary>
        protected override void SaveState()
        {
            ControlState.Name = m_name.Text;

            if (EditedHierarchyId.HasValue)
            {
                // Only set when there is an id, so a previously saved id is not erased while the
                // control is in create mode.
                ControlState.EditedHierarchyID = EditedHierarchyId.Value;
            }
            if (m_Tree.SelectedNode != null && !string.IsNullOrEmpty(m_Tree.SelectedNode.Id))
            {
                ControlState.TreeSelectedItem = m_Tree.SelectedNode.Id;
            }
            else
            {
                ControlState.TreeSelectedItem = string.Empty;
            }
        }

        #endregion events fired by the sub-controls

        #region create controls

        /// <summary>
        /// Spacer row: one cell spanning a_columnSpan columns, its height given as an int and so
        /// taken as pixels; CreateTableForChangingHierarchyName uses (3, 5) under its three-cell
        /// name row.
        /// </summary>
        private static TableRow CreateEmptyRow(int a_columnSpan, int a_cellHeight)
        {
            var row = new TableRow();
            var cell = new TableCell();
            cell.ColumnSpan = a_columnSpan;
            cell.Height = a_cellHeight;
            row.Cells.Add(cell);
            return row;
        }

        /// <summary>
        /// Builds the left-aligned cell for tree operations. The image buttons use an empty image
        /// and get their look from the CSS class, with the alternate text as their label.
        /// </summary>
        private TableCell CreateModifierButtonsCell()
        {
            var cell = new TableCell();
            cell.Width = new Unit(100, UnitType.Percentage);
            cell.ColumnSpan = 2;
            cell.Style[HtmlTextWriterStyle.TextAlign] = "left";

            m_addRelation.AlternateText = PolishResources.AddHierarchyUnit;
            m_addRelation.CssClass = "CSS_ButtonAdd";
            m_addRelation.ImageUrl = "~/Css/WebBlue/Layout/Images/empty.png";
            m_deleteRelation.AlternateText = PolishResources.DeleteRelation;
            m_deleteRelation.CssClass = "CSS_ButtonRemove";
            m_deleteRelation.ImageUrl = "~/Css/WebBlue/Layout/Images/empty.png";
            // Fixed IDs keep the dialogs' client ids stable between requests; SetConfirmBinding
            // links this dialog to the delete button.
            m_confirmDelete.ID = "m_confirmDelete";
            m_confirmDelete.OKText = PolishResources.Yes;
            m_confirmDelete.CancelText = PolishResources.Cancel;
            m_confirmDelete.Title = PolishResources.Confirm;
            m_confirmDelete.Text = PolishResources.DeleteRelationConfirm;
            m_confirmDelete.Type = eDialogType.Confirm;
            m_confirmDelete.BoxHeight = 120;
            m_confirmDelete.Draggable = false;
            m_confirmDelete.Resizable = false;

            m_changeParent.AlternateText = PolishResources.AddParentItem;
            m_changeParent.ImageUrl = "~/Css/WebBlue/Layout/Images/empty.png";
            m_changeParent.CssClass = "CSS_ButtonChange";

            m_edit.Controls.Add(m_addRelation);
            m_edit.Controls.Add(m_deleteRelation);
            m_edit.Controls.Add(m_changeParent);
            m_edit.Controls.Add(m_confirmDelete);
            cell.Controls.Add(m_edit);

            AddButtons(cell);

            return cell;
        }

        /// <summary>
        /// Builds the right-aligned cell for the publish, activate, deactivate and back buttons and
        /// the publish confirmation dialog.
        /// </summary>
        private TableCell CreateNavigationButtonsCell()
        {
            var cell = new TableCell
            {
                ColumnSpan = 2,
                Width = new Unit(100, UnitType.Percentage),
                Style = { [HtmlTextWriterStyle.TextAlign] = "right" }
            };

            m_publish.Text = PolishResources.Publish;
            m_publish.CssClass = ButtonStyle;
            m_confirmPublish.ID = "m_confirmPublish";
            m_confirmPublish.OKText = PolishResources.Yes;
            m_confirmPublish.CancelText = PolishResources.Cancel;
            m_confirmPublish.Title = PolishResources.Confirm;
            m_confirmPublish.Text = PolishResources.HierarchyPublishConfirm;
            m_confirmPublish.Type = eDialogType.Confirm;
            m_confirmPublish.BoxHeight = 120;
            m_confirmPublish.Draggable = false;
            m_confirmPublish.Resizable = false;

            m_activate.Text = PolishResources.Activate;
            m_activate.CssClass = ButtonStyle;
            m_deactivate.Text = PolishResources.Deactivate;
            m_deactivate.CssClass = ButtonStyle;
            m_back.Text = PolishResources.Back;
            m_back.CssClass = ButtonStyle;

            m_edit.Controls.Add(m_publish);
            m_edit.Controls.Add(m_activate);
            m_edit.Controls.Add(m_deactivate);
            m_edit.Controls.Add(m_back);

            // ASP.NET moves a control to its new parent on Add, so these buttons end up in this
            // cell and render in this order: back, deactivate, activate, publish.
            cell.Controls.Add(m_back);
            cell.Controls.Add(m_deactivate);
            cell.Controls.Add(m_activate);
            cell.Controls.Add(m_publish);
            cell.Controls.Add(m_confirmPublish);

            return cell;
        }

        /// <summary>
        /// Row layout: a required-field label at 15%, the name text box at 70% and the save/rename
        /// button at 15%, followed by a 5-pixel spacer row.
        /// </summary>
        private Table CreateTableForChangingHierarchyName()
        {
            var table = new Table
            {
                Width = new Unit(100, UnitType.Percentage),
                Style = {[HtmlTextWriterStyle.TextAlign] = "left"},
                CellSpacing = 0,
                CellPadding = 4
            };

            var row1 = new TableRow();
            var cellName = new TableCell {Width = new Unit(15, UnitType.Percentage)};
            cellName.Text = PolishResources.HierarchyName + "*:";
            cellName.CssClass = "CSS_TextReq";
            row1.Cells.Add(cellName);

            cellName = new TableCell
            {
                Width = new Unit(70, UnitType.Percentage),
                CssClass = LabelStyle
            };
            m_name.CssClass = TextBoxStyle;
            m_name.Enabled = ReadOnly;
            m_name.Width = new Unit(100, UnitType.Percentage);
            // Caps the text box at 50 characters on the client; the name is trimmed again on the
            // server before it is validated or saved.
            m_name.MaxLength = 50;
            cellName.Controls.Add(m_name);
            row1.Cells.Add(cellName);

            var cellChange = new TableCell
            {
                Width = new Unit(15, UnitType.Percentage),
                CssClass = LabelStyle
            };
            m_changeName.CssClass = ButtonStyle;
            m_changeName.Style[HtmlTextWriterStyle.MarginTop] = "0";
            cellChange.Controls.Add(m_changeName);
            row1.Cells.Add(cellChange);

            table.Rows.Add(row1);
            table.Rows.Add(CreateEmptyRow(3, 5));

            return table;
        }

        /// <summary>
        /// Stacks the search panel, the tree panel, the operation buttons and the navigation
        /// buttons in four single-cell rows.
        /// </summary>
        private Table CreateTableForUnitOperations()
        {
            var table = new Table
            {
                Width = new Unit(100, UnitType.Percentage),
                Style = {[HtmlTextWriterStyle.TextAlign] = "left"},
                CellSpacing = 0,
                CellPadding = 0
            };

            var row1 = new TableRow();
            var cell1 = new TableCell();
            cell1.Controls.Add(m_treeSearchPanel);
            row1.Cells.Add(cell1);

            table.Rows.Add(row1);

            var row2 = new TableRow();
            var cell2 = new TableCell();
            cell2.Controls.Add(CreateTreePanel());
            row2.Cells.Add(cell2);

            table.Rows.Add(row2);

            var row3 = new TableRow();
            row3.Cells.Add(CreateModifierButtonsCell());

            table.Rows.Add(row3);

            var row4 = new TableRow();
            row4.Cells.Add(CreateNavigationButtonsCell());

            table.Rows.Add(row4);
            return table;
        }

        /// <summary>
        /// Wraps the info label and the 200-pixel-high tree in a panel whose visibility
        /// m_treePanel_Load later sets, so the whole tree area hides while no hierarchy has been
        /// saved.
        /// </summary>
        private Panel CreateTreePanel()
        {
            var innerTable = new Table();
            innerTable.Width = new Unit(100, UnitType.Percentage);
            innerTable.Style[HtmlTextWriterStyle.TextAlign] = "left";
            innerTable.CellSpacing = 0;
            innerTable.CellPadding = 4;

            var infoDefineRow = new TableRow();
            var infoDefineCell = new TableCell();
            infoDefineCell.Controls.Add(m_defineStructureTypeInfo);
            infoDefineCell.CssClass = "CSS_LabelTitle";
            infoDefineRow.Cells.Add(infoDefineCell);
            innerTable.Rows.Add(infoDefineRow);

            var innerTreeRow = new TableRow();
            var innerTreeCell = new TableCell();
            innerTreeCell.Width = new Unit(100, UnitType.Percentage);
            m_Tree.Visible = true;
            m_Tree.TreeHeight = 200;
            innerTreeCell.Controls.Add(m_Tree);
            innerTreeRow.Cells.Add(innerTreeCell);
            innerTable.Rows.Add(innerTreeRow);

            m_treePanel.ID = "m_treePanel";
            m_treePanel.Visible = true;
            m_treePanel.Controls.Add(innerTable);

            return m_treePanel;
        }

        #endregion create controls

        #region fill controls

        /// <summary>
        /// Fills the name only when an id is known; the text is HTML-encoded before it is placed in
        /// the text box.
        /// </summary>
        private void FillControls()
        {
            if (EditedHierarchyId.HasValue)
            {
                m_name.Text = TextHtmlEncoder.HtmlEncodeForTextBox(EditedHierarchy.Name);
            }
        }

        /// <summary>
        /// Returns the tree id of the parent of the given tree node, or null when the id is empty,
        /// no hierarchy is being edited, or the item has no superior.
        /// </summary>
        private string FindInTree(string a_childId)
        {
            if (!string.IsNullOrEmpty(a_childId))
            {
                if (EditedHierarchyId.HasValue)
                {
                    var item = HierarchyService.GetHierarchyItem(EditedHierarchyId.Value, TreeUtils.GetId(a_childId));
                    if (item != null && item.Superior != null)
                    {
                        return item.Superior.TreeId;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A non-blank posted name wins over the saved one, so text typed by the user is kept
        /// across postbacks; the saved id is only applied when positive.
        /// </summary>
        private void LoadSavedValues()
        {
            m_name.Text = string.IsNullOrEmpty(m_name.Text.Trim())
                ? ControlState.Name
                : m_name.Text.Trim();
            if (ControlState.EditedHierarchyID > 0)
            {
                EditedHierarchyId = ControlState.EditedHierarchyID;
            }
            m_Tree.SetSelectedValue(ControlState.TreeSelectionPath);
        }

        #endregion fill controls

        #region events

        /// <summary>
        /// Supplies tree nodes on demand. With a_bSource set it returns the first level (TreeRoot's
        /// subordinates or the hierarchy's roots); otherwise it returns the children of
        /// a_strCurentID. Without an id the list is empty.
        /// </summary>
        private void m_Tree_Refresh(bool a_bSource, string a_strCurentID, Collection<string> a_lstPath, out Collection<ITreeViewItem> a_lstChildren)
        {
            var returnChildrenElements = new Collection<ITreeViewItem>();

            IEnumerable<HierarchyItemDT> descentant = new List<HierarchyItemDT>();

            if (EditedHierarchyId.HasValue)
            {
                if (a_bSource)
                {
                    if (TreeRoot > 0)
                    {
                        descentant = HierarchyService.GetHierarchyItem(EditedHierarchyId.Value, TreeRoot).Subordinates;
                    }
                    else
                    {
                        descentant = EditedHierarchy.Roots;
                    }
                }
                else
                {
                    // A unit node expands to its subordinates within the edited hierarchy; any
                    // other node id is treated as a nested hierarchy and expands to that
                    // hierarchy's roots.
                    if (TreeUtils.IsUnit(a_strCurentID))
                    {
                        descentant = HierarchyService.GetHierarchyItem(EditedHierarchyId.Value, TreeUtils.GetId(a_strCurentID)).Subordinates;
                    }
                    else
                    {
                        descentant = HierarchyService.GetHierarchyById(TreeUtils.GetId(a_strCurentID)).Roots;
                    }
                }

                foreach (var treeItem in descentant)
                {
                    // HasChildren drives whether the tree shows an expander, so a node with
                    // SubordinatesCount 0 is drawn as a leaf.
                    var tmpTreeItem = new TreeViewControlItem
                    {
                        Id = treeItem.TreeId,
                        Text = treeItem.DisplayName,
                        HasChildren = treeItem.SubordinatesCount > 0,
                        Expanded = true
                    };

                    returnChildrenElements.Add(tmpTreeItem);
                }
            }

            a_lstChildren = returnChildrenElements;
        }

        /// <summary>
        /// Emits a client function that cuts a field's value to the given length, e.g. Check(box,
        /// 5) turns "abcdefg" into "abcde"; the key "check" with this type registers it once per
        /// page.
        /// </summary>
        private void RegisterCheckScript()
        {
            var scriptBuilder = new StringBuilder();

            scriptBuilder.Append(@"<script language=""javascript"">");
            scriptBuilder.Append("\nfunction Check(text,length)");
            scriptBuilder.Append("\n{\n");
            scriptBuilder.Append("if (text.value.length > length)");
            scriptBuilder.Append("\n{\n");
            scriptBuilder.Append("text.value = text.value.substring(0,length);");
            scriptBuilder.Append("\n}\n");
            scriptBuilder.Append("\n}\n");
            scriptBuilder.Append("</script>");
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "check", scriptBuilder.ToString());
        }

        private void RegisterStyles()
        {
            LabelStyle = "CSS_Label";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";
            CheckBoxStyle = "CSS_CheckBox";
        }

        private void SetConfirmBinding()
        {
            m_confirmPublish.ElementID = m_publish.ClientID;
            m_confirmDelete.ElementID = m_deleteRelation.ClientID;
        }

        /// <summary>
        /// A value that does not parse leaves result false, so it is reported the same way as an
        /// explicit "False".
        /// </summary>
        private void SetAddRelationResultMessage(DomainModelEvents.DomainEvent actionMessage, string a_resultValue)
        {
            bool.TryParse(a_resultValue, out bool result);

            if (result)
            {
                actionMessage.SetCallback(() => AddMessage(PolishResources.HierarchyAddRelation, VALIDATOR_TYPE.Succeed));
            }
            else
            {
                actionMessage.SetCallback(() => AddMessage(PolishResources.HierarchyErrorEvent, VALIDATOR_TYPE.Error));
            }
        }

        /// <summary>
        /// Returns false and adds a warning when the tree has no selected value.
        /// </summary>
        protected bool CheckIfTreeItemIsSelected()
        {
            var isSelected = true;
            if (string.IsNullOrEmpty(m_Tree.SelectedValue))
            {
                isSelected = false;
                AddMessage(PolishResources.UnitNoSelected, VALIDATOR_TYPE.Warning);
            }

            return isSelected;
        }

        /// <summary>
        /// Returns false with a warning when the selected path contains a hierarchy node; with no
        /// selection it returns true.
        /// </summary>
        protected bool CheckIfSelectedTreeItemIsNotUnderHierarchyAndNotHierarchyItself()
        {
            var isSelected = true;
            if (!string.IsNullOrEmpty(m_Tree.SelectedValue))
            {
                if (TreeUtils.ContainsHierarchy(m_Tree.SelectedValue))
                {
                    isSelected = false;
                    AddMessage(PolishResources.HierarchyEditForbidden, VALIDATOR_TYPE.Warning);
                }
            }

            return isSelected;
        }

        /// <summary>
        /// Returns true and adds a warning only when the selected node is itself not a hierarchy
        /// but its path contains one, i.e. a unit inside a nested hierarchy; in every other case it
        /// returns false.
        /// </summary>
        protected bool CheckIfSelectedTreeItemIsNotHierarchyItselfButLiesUnderAnyHierarchy()
        {
           var isSelected = false;
            if (!string.IsNullOrEmpty(m_Tree.SelectedValue))
            {
                if (!TreeUtils.IsHierarchy(TreeUtils.GetLastItem(m_Tree.SelectedValue)))
                {
                    if (TreeUtils.ContainsHierarchy(m_Tree.SelectedValue))
                    {
                        isSelected = true;
                        AddMessage(PolishResources.HierarchyEditForbidden, VALIDATOR_TYPE.Warning);
                    }
                }
            }

            return isSelected;
        }

        /// <summary>
        /// Moves the saved selection to the parent of the given node: for the path "a|b|c" it
        /// stores "b". A path of one or two parts leaves the state unchanged, and an empty path
        /// throws.
        /// </summary>
        private void MoveUpTreeSelectedItemOnControlState(string a_treeSelectedValue)
        {
            if (string.IsNullOrEmpty(a_treeSelectedValue))
            {
                throw new ArgumentException(PolishResources.TreeControlSelectedPathWrongArgument);
            }

            var pathTab = a_treeSelectedValue.Split('|');

            if (pathTab.Length > 2 && ControlState != null)
            {
                ControlState.TreeSelectedItem = pathTab[pathTab.Length - 2];
            }
        }

        /// <summary>
        /// After the message is queued, the cached hierarchy is marked activated so
        /// SetButonVisibility in PreRender shows Deactivate without a reload.
        /// </summary>
        private void m_activate_Click(object sender, EventArgs e)
        {
            if (EditedHierarchyId.HasValue)
            {
                var actionMessage = new DomainModelEvents.DomainEvent();

                var statusMessage = HierarchyService.ActivateAndGetMessage(EditedHierarchyId.Value);
                var editSucceed = statusMessage.Item1;
                var message = statusMessage.Item2;

                SetMessageEvent(editSucceed, actionMessage, message);

                actionMessage.RaiseMessage();

                EditedHierarchy.Activated = true;
            }
        }

        /// <summary>
        /// Validation takes the nullable id so it covers both a new and an existing hierarchy;
        /// SaveState runs last so ControlState holds the new name and any id that creation
        /// produced.
        /// </summary>
        private void m_changeName_Click(object sender, EventArgs e)
        {
            var actionMessage = new DomainModelEvents.DomainEvent();

            var statusMessage = HierarchyService.GetValidationStatusWithMessage(EditedHierarchyId, m_name.Text.Trim());
            var editionIsValid = statusMessage.Item1;
            var message = statusMessage.Item2;

            SaveChangesAndSetMessage(editionIsValid, actionMessage, message);

            actionMessage.RaiseMessage();

            SaveState();
        }

        /// <summary>
        /// An invalid name only queues the validation message as an error; a valid one updates or
        /// creates the hierarchy and reports the same message as success when the service returned
        /// a hierarchy, else as an error.
        /// </summary>
        private void SaveChangesAndSetMessage(bool editionIsValid, DomainModelEvents.DomainEvent actionMessage, string message)
        {
            if (!editionIsValid)
            {
                actionMessage.SetCallback(() => AddMessage(message, VALIDATOR_TYPE.Error));
            }
            else
            {
                if (EditedHierarchyId.HasValue)
                {   
                    m_hierarchy = HierarchyService.UpdateHierarchy(EditedHierarchyId.Value, m_name.Text.Trim());
                }
                else
                {
                    m_hierarchy = HierarchyService.CreateNewHierarchy(m_name.Text.Trim());
                    // The ID is taken from the m_hierarchy that was just created, without another
                    // load. If creation returned null, the ID stays unset and the error message is
                    // set below.
                    EditedHierarchyId = m_hierarchy?.Id;
                }

                var editSucceed = m_hierarchy != null;

                SetMessageEvent(editSucceed, actionMessage, message);
            }
        }

        /// <summary>
        /// Queues the message as Succeed or Error; the callback only runs when the caller raises
        /// the DomainEvent.
        /// </summary>
        protected void SetMessageEvent(bool editSucceed, DomainModelEvents.DomainEvent actionMessage, string message)
        {
            if (!editSucceed)
            {
                actionMessage.SetCallback(() => AddMessage(message, VALIDATOR_TYPE.Error));
            }
            else
            {
                actionMessage.SetCallback(() => AddMessage(message, VALIDATOR_TYPE.Succeed));
            }
        }

        /// <summary>
        /// Mirrors m_activate_Click, marking the cached hierarchy as not activated so PreRender
        /// shows Activate.
        /// </summary>
        private void m_deactivate_Click(object sender, EventArgs e)
        {
            if (EditedHierarchyId.HasValue)
            {
                var actionMessage = new DomainModelEvents.DomainEvent();

                var statusMessage = HierarchyService.DeactivateHierarchyAndGetMessage(EditedHierarchyId.Value);
                var editSucceed = statusMessage.Item1;
                var message = statusMessage.Item2;

                SetMessageEvent(editSucceed, actionMessage, message);

                actionMessage.RaiseMessage();

                EditedHierarchy.Activated = false;
            }
        }

        /// <summary>
        /// Deletes only when a node is selected, it is not a unit inside a nested hierarchy, and an
        /// id exists; otherwise the saved selection is cleared so PreRender does not reselect it.
        /// </summary>
        private void m_deleteRelation_Click(object sender, EventArgs e)
        {
            var actionMessage = new DomainModelEvents.DomainEvent();

            if (CheckIfTreeItemIsSelected() &&
                !CheckIfSelectedTreeItemIsNotHierarchyItselfButLiesUnderAnyHierarchy() &&
                EditedHierarchyId.HasValue)
            {
                // unit
                //
                if (TreeUtils.IsUnit(m_Tree.SelectedNode.Id))
                {
                    RemoveUnitFromHierarchy(actionMessage);
                }
                else
                {
                    // hierarchy
                    //
                    RemoveSubhierarchyfromHierarchy(actionMessage);
                }
            }
            else
            {
                ControlState.TreeSelectedItem = string.Empty;
            }

            actionMessage.RaiseMessage();
        }

        /// <summary>
        /// On success the saved selection moves to the removed node's parent before the message is
        /// queued, so the tree reselects the parent in PreRender.
        /// </summary>
        private void RemoveSubhierarchyfromHierarchy(DomainModelEvents.DomainEvent actionMessage)
        {
            var relationAdded = HierarchyService.RemoveSubhierarchyFromHierarchy(EditedHierarchyId.Value,
                TreeUtils.GetId(m_Tree.SelectedNode.Id));

            if (relationAdded)
            {
                MoveUpTreeSelectedItemOnControlState(m_Tree.SelectedValue);

                SetMessageEvent(relationAdded, actionMessage, PolishResources.DeleteRelationSuccess);
            }
            else
            {
                SetMessageEvent(relationAdded, actionMessage, PolishResources.DeleteRelationError);
            }
        }

        /// <summary>
        /// When IsValidRemoveItemFromHierarchy returns false, no removal is attempted and no
        /// callback is set here.
        /// </summary>
        private void RemoveUnitFromHierarchy(DomainModelEvents.DomainEvent actionMessage)
        {
            if (HierarchyService.IsValidRemoveItemFromHierarchy(EditedHierarchyId.Value, TreeUtils.GetId(m_Tree.SelectedNode.Id)))
            {
                var relationAdded = HierarchyService.RemoveItemFromHierarchy(EditedHierarchyId.Value,
                    TreeUtils.GetId(m_Tree.SelectedNode.Id));

                if (relationAdded)
                {
                    MoveUpTreeSelectedItemOnControlState(m_Tree.SelectedValue);

                    SetMessageEvent(relationAdded, actionMessage, PolishResources.DeleteRelationSuccess);
                }
                else
                {
                    SetMessageEvent(relationAdded, actionMessage, PolishResources.DeleteRelationError);
                }
            }
        }

        /// <summary>
        /// Clearing m_hierarchy forces EditedHierarchy to reload, so the visibility set in
        /// PreRender reflects the Published flag stored by the service.
        /// </summary>
        protected virtual void m_publish_Click(object sender, EventArgs e)
        {
            if (EditedHierarchyId.HasValue)
            {
                var actionMessage = new DomainModelEvents.DomainEvent();

                var statusMessage = HierarchyService.PublishAndGetMessage(EditedHierarchyId.Value);
                var editSucceed = statusMessage.Item1;
                var message = statusMessage.Item2;

                SetMessageEvent(editSucceed, actionMessage, message);

                actionMessage.RaiseMessage();

                m_hierarchy = null;
            }
        }

        private void m_changeName_Load(object sender, EventArgs e)
        {
            m_changeName.Visible = !ReadOnly;
        }

        /// <summary>
        /// The change-parent, add and delete buttons need an existing hierarchy and edit rights;
        /// PreRender may show them again after a click creates the hierarchy.
        /// </summary>
        private void m_changeParent_Load(object sender, EventArgs e)
        {
            m_changeParent.Visible = EditedHierarchyId.HasValue && !ReadOnly;
        }

        /// <summary>
        /// The search panel and the tree panel appear only once an id exists, i.e. after the
        /// hierarchy has been created.
        /// </summary>
        private void m_searchPanel_Load(object sender, EventArgs e)
        {
            m_treeSearchPanel.SearchPanel.Visible = EditedHierarchyId.HasValue;
        }

        private void m_treePanel_Load(object sender, EventArgs e)
        {
            m_treePanel.Visible = EditedHierarchyId.HasValue;
        }

        /// <summary>
        /// Shows Activate for a published hierarchy whose Activated flag is false or null; e.g.
        /// Published true and Activated null makes it visible.
        /// </summary>
        private void m_activate_Load(object sender, EventArgs e)
        {
            m_activate.Visible = EditedHierarchyId.HasValue && !ReadOnly &&
                                 EditedHierarchy.Published.HasValue
                                 && EditedHierarchy.Published.Value
                                 && (!EditedHierarchy.Activated.HasValue || !EditedHierarchy.Activated.Value);
        }

        private void m_addRelation_Load(object sender, EventArgs e)
        {
            m_addRelation.Visible = EditedHierarchyId.HasValue && !ReadOnly;
        }

        /// <summary>
        /// Navigates back with empty arguments, so no params are passed to the previous page.
        /// </summary>
        private void m_back_Click(object sender, EventArgs e)
        {
            MovePrev(new QueryArgNavigation());
        }

        /// <summary>
        /// Shows Deactivate only when both Published and Activated are true; a null flag counts as
        /// false.
        /// </summary>
        private void m_deactivate_Load(object sender, EventArgs e)
        {
            m_deactivate.Visible = EditedHierarchyId.HasValue && !ReadOnly &&
                                   EditedHierarchy.Published.HasValue &&
                                   EditedHierarchy.Published.Value &&
                                   (EditedHierarchy.Activated.HasValue && EditedHierarchy.Activated.Value);
        }

        private void m_deleteRelation_Load(object sender, EventArgs e)
        {
            m_deleteRelation.Visible = EditedHierarchyId.HasValue && !ReadOnly;
        }

        private void m_name_Load(object sender, EventArgs e)
        {
            m_name.Enabled = !ReadOnly;
        }

        private void m_publish_Load(object sender, EventArgs e)
        {
            // Shows Publish while Published is false or null, and never in read-only mode or
            // before the hierarchy exists.
            m_publish.Visible = EditedHierarchyId.HasValue && !ReadOnly && (!EditedHierarchy.Published.HasValue || !EditedHierarchy.Published.Value);
        }

        #endregion events

        #region database actions

        /// <summary>
        /// Loads the hierarchy once per request and reuses it; without an id it returns whatever
        /// m_hierarchy holds, which is null unless set in this request.
        /// </summary>
        protected HierarchyDT EditedHierarchy
        {
            get
            {
                if (EditedHierarchyId.HasValue && m_hierarchy == null)
                {
                    m_hierarchy = HierarchyService.GetHierarchyById(EditedHierarchyId.Value);
                }
                return m_hierarchy;
            }
        }

        /// <summary>
        /// Kept in ViewState so the edited id survives postbacks; null means the control is
        /// creating a new hierarchy.
        /// </summary>
        public int? EditedHierarchyId
        {
            get => (int?) ViewState["HIERARCHY_ID"];
            set => ViewState["HIERARCHY_ID"] = value;
        }

        /// <summary>
        /// Resolved from ObjectBuilder on each access rather than stored in a field.
        /// </summary>
        protected IHierarchyServices<T> HierarchyService => ObjectBuilder.GetInstance<IHierarchyServices<T>>();

        /// <summary>
        /// An unset or unparsable ViewState value counts as false, so the control is editable by
        /// default.
        /// </summary>
        protected bool ReadOnly
        {
            get => ViewState["READ_ONLY"] != null && (bool.TryParse(ViewState["READ_ONLY"].ToString(), out var result)
                                                          ? result
                                                          : false);
            set => ViewState["READ_ONLY"] = value;
        }

        /// <summary>
        /// Returns an empty string when unset; OnPreRender clears it after applying a search.
        /// </summary>
        protected string SearchItem
        {
            get => ViewState["SEARCH_ITEM"] == null ? "" : ViewState["SEARCH_ITEM"].ToString();
            set => ViewState["SEARCH_ITEM"] = value;
        }

        #endregion database actions
    }
}
