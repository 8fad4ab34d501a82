/*
 * Runs a web control that assigns persons to units (workplaces) inside one edited hierarchy. It
 * shows the hierarchy name, two search panels, a lazily loaded tree of hierarchy items and a
 * paged, multiselect grid of the persons attached to the selected unit, plus add, change, remove
 * and back buttons. When the tree selection changes, a registered client script calls the grid's
 * client refresh with UnitId and Path, and m_grid_Refresh turns these into a hierarchy id and a
 * unit id for PersonService. View settings, sorting, paging and the selection are copied into
 * ControlState by SaveState in OnPreRender and read back by LoadState, while a pending search
 * result travels in ViewState until FillControls selects it in the tree. Adding a person and
 * changing a person's unit are done on other screens reached through MoveNext, and a returning
 * AddWorkPlaceResult parameter is turned into a message in InitControl.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Hierarchy.DomainModel;
using Hierarchy.ServiceLayer;
using Hierarchy.ServiceLayer.Utils;
using RentaRel.Framework;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyBase;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.Resources;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.WorkPlace
{
    using Unit = System.Web.UI.WebControls.Unit;
    using UnitType = System.Web.UI.WebControls.UnitType;
    /// <summary>
    /// Implements IControlState&lt;StateItemHierarchy&gt; through the ControlState property, which
    /// SaveState fills and LoadState reads back.
    /// </summary>
    public class WorkPlaceEdit : ClaimDrivenControl, IControlState<StateItemHierarchy>
    {
        private Button m_addPerson;
        private Button m_back;
        private Button m_changeWorkPlace;

        /// <summary>
        /// Backing field for ControlState; created on first read, so ControlState is never null.
        /// </summary>
        private StateItemHierarchy m_ControlState;
        private GridControlExt m_grid;
        private Label m_name;
        private Button m_removeWorkPlace;
        /// <summary>
        /// The tree gets its nodes on demand through the Refresh event handled by m_Tree_Refresh.
        /// </summary>
        private TreeViewControl m_Tree;
        /// <summary>
        /// Search panel that looks up a unit by the entered text (m_search_Click).
        /// </summary>
        private HierarchySearchPanel m_treeSearchPanel;
        /// <summary>
        /// Search panel that looks up the unit of a person by user name (SearchButton_Click).
        /// </summary>
        private HierarchySearchPanel m_treeLoginSearchPanel;

        /// <summary>
        /// Serwis do obługi pracowników modułu hierarchii.
        /// </summary>
        private static IPersonServices PersonService
        {
            // Each access resolves the service from ObjectBuilder again; this class keeps no
            // instance of its own.
            get { return ObjectBuilder.GetInstance<IPersonServices>(); }
        }

        /// <summary>
        /// Serwis do obługi jednostek modułu hierarchii.
        /// </summary>
        private static IUnitServices UnitService
        {
            get { return ObjectBuilder.GetInstance<IUnitServices>(); }
        }

        /// <summary>
        /// Serwis do obługi hierarchii modułu hierarchii.
        /// </summary>
        private static IHierarchyServices<global::Hierarchy.DomainModel.Unit> HierarchyService
        {
            get { return ObjectBuilder.GetInstance<IHierarchyServices<global::Hierarchy.DomainModel.Unit>>(); }
        }

        /// <summary>
        /// Wybrany element w drzewie (używane po przeszukaniu drzewka po tekście).
        /// </summary>
        protected string SearchItem
        {
            get
            {
                // Returns an empty string when nothing is stored, so callers test with
                // string.IsNullOrEmpty. The value lives in ViewState between the search click and
                // FillControls, which clears it once used.
                if (ViewState["SEARCH_ITEM"] == null)
                {
                    return "";
                }
                return ViewState["SEARCH_ITEM"].ToString();
            }
            set { ViewState["SEARCH_ITEM"] = value; }
        }

        /// <summary>
        /// Stan widoku edycji pane miejsc pracy.
        /// </summary>
        public StateItemHierarchy ControlState
        {
            get
            {
                // Lazy creation guarantees a state object even before any state has been loaded.
                if (m_ControlState == null)
                {
                    m_ControlState = new StateItemHierarchy();
                }
                return m_ControlState;
            }
            set { m_ControlState = value; }
        }

        /// <summary>
        /// Edytowana hierarchia.
        /// </summary>
        public int EditedHierarchyId { get; set; }

        /// <summary>
        /// Style przyciskow.
        /// </summary>
        public string ButtonStyle { get; set; }

        /// <summary>
        /// Style checkbox'a.
        /// </summary>
        public string CheckBoxStyle { get; set; }

        /// <summary>
        /// Edytowana hierarchia.
        /// </summary>
        public HierarchyDT EditedUnitHierarchy { get; set; }

        /// <summary>
        /// Style labeli.
        /// </summary>
        public string LabelStyle { get; set; }

        /// <summary>
        /// Style textbox'a.
        /// </summary>
        public string TextBoxStyle { get; set; }

        /// <summary>
        /// Korzeń drzewka.
        /// </summary>
        public int TreeRoot { get; set; }

        /// <summary>
        /// Builds the child controls at construction, so their properties and events exist before
        /// CreateChildControls. The style properties are read only in CreateChildControls, so a
        /// page must set them before that point for them to take effect.
        /// </summary>
        public WorkPlaceEdit()
        {
            m_grid = new GridControlExt();
            m_name = new Label();
            m_back = new Button();
            m_treeSearchPanel = new HierarchySearchPanel();
            m_Tree = new TreeViewControl();
            m_addPerson = new Button();
            m_removeWorkPlace = new Button();
            m_changeWorkPlace = new Button();

            m_treeSearchPanel = new HierarchySearchPanel();
            m_treeLoginSearchPanel = new HierarchySearchPanel();
            m_treeLoginSearchPanel.TitleText = PolishResources.SearchByUserName;

            // Error is registered with DomainEvents.Error around the remove action and around the
            // AddWorkPlaceResult handling in InitControl.
            Error = () => AddMessage(PolishResources.ErrorOccured, VALIDATOR_TYPE.ERROR);

            // Shown when InitControl receives AddWorkPlaceResult equal to true.
            SetWorkPlaceSuccess = () => AddMessage(PolishResources.WorkPlaceSaved, VALIDATOR_TYPE.INFO);

            LabelStyle = "CSS_Label";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";
            CheckBoxStyle = "CSS_CheckBox";
        }

        /// <summary>
        /// Lays everything out in one full-width table, one row each for: name, text search, login
        /// search, tree title, tree, grid title, grid, action buttons and the back button.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            var m_mainTable = new Table();
            m_mainTable.Width = new Unit(100, UnitType.Percentage);
            m_mainTable.Style[HtmlTextWriterStyle.TextAlign] = "left";
            m_mainTable.CellSpacing = 0;
            m_mainTable.CellPadding = 4;

            var m_infoTable = new Table();
            m_infoTable.CssClass = "CSS_InfoTable";

            var m_infoRow = new TableRow();

            var m_checkListInfoLabel = new TableCell();
            m_checkListInfoLabel.CssClass = "CSS_LabelInfo";
            m_checkListInfoLabel.Text = PolishResources.HierarchyName + ": ";
            m_infoRow.Cells.Add(m_checkListInfoLabel);

            var m_checkListInfo = new TableCell();
            m_checkListInfo.CssClass = "CSS_TextInfo";
            // The label keeps no view state. Its text comes from ControlState.Name in LoadState
            // and is replaced by the hierarchy name in FillControls.
            m_name.EnableViewState = false;
            m_name.ID = "m_name";
            m_checkListInfo.Controls.Add(m_name);
            m_infoRow.Cells.Add(m_checkListInfo);

            m_infoTable.Rows.Add(m_infoRow);

            var infoEditTableRow = new TableRow();
            var infoEditTableCell = new TableCell();
            infoEditTableCell.Width = new Unit(100, UnitType.Percentage);
            infoEditTableCell.Controls.Add(m_infoTable);
            infoEditTableRow.Cells.Add(infoEditTableCell);

            m_mainTable.Rows.Add(infoEditTableRow);

            var searchingTableRow = new TableRow();
            var searchingTableCell = new TableCell();
            searchingTableCell.Width = new Unit(85, UnitType.Percentage);
            // Wires the unit text search to m_search_Click.
            m_treeSearchPanel.SearchButton.Click += m_search_Click;
            searchingTableCell.Controls.Add(m_treeSearchPanel);
            searchingTableRow.Cells.Add(searchingTableCell);
            m_mainTable.Rows.Add(searchingTableRow);

            var navigationTableRow = new TableRow();
            var navigationTableCell = new TableCell();
            navigationTableCell.Width = new Unit(85, UnitType.Percentage);
            // Wires the user-name search to SearchButton_Click.
            m_treeLoginSearchPanel.SearchButton.Click += SearchButton_Click;
            navigationTableCell.Controls.Add(m_treeLoginSearchPanel);
            navigationTableRow.Cells.Add(navigationTableCell);
            m_mainTable.Rows.Add(navigationTableRow);

            var treeTableRow = new TableRow();
            var treeTableCell = new TableCell();
            treeTableCell.Text = PolishResources.UnitsTree;
            treeTableCell.CssClass = "CSS_LabelTitle";
            treeTableRow.Cells.Add(treeTableCell);
            m_mainTable.Rows.Add(treeTableRow);

            treeTableRow = new TableRow();
            treeTableCell = new TableCell();
            treeTableCell.Width = new Unit(100, UnitType.Percentage);
            treeTableCell.CssClass = LabelStyle;
            m_Tree.Visible = true;
            m_Tree.TreeHeight = 200;
            m_Tree.ID = "m_Tree";
            // Without this handler the tree would have no items, because all nodes are supplied by
            // m_Tree_Refresh.
            m_Tree.Refresh += m_Tree_Refresh;
            treeTableCell.Controls.Add(m_Tree);
            treeTableRow.Cells.Add(treeTableCell);
            m_mainTable.Rows.Add(treeTableRow);

            treeTableRow = new TableRow();
            treeTableCell = new TableCell();
            treeTableCell.Text = PolishResources.AssignWorkers;
            treeTableCell.CssClass = "CSS_LabelTitle";
            treeTableRow.Cells.Add(treeTableCell);
            m_mainTable.Rows.Add(treeTableRow);

            var gridTableRow = new TableRow();
            var gridTableCell = new TableCell();
            m_grid.ID = "m_grid";
            m_grid.Visible = true;
            m_grid.Enabled = true;
            m_grid.Resizable = false;
            // Starts at five rows per page; LoadState replaces this with a stored positive
            // RecordPerPage.
            m_grid.RecordPerPageOptions = "5";
            m_grid.RecordPerPage = 5;
            // Multiselect lets the remove button act on several persons at once, while the change
            // button demands exactly one row.
            m_grid.Multiselect = true;
            m_grid.AutoHeight = true;
            m_grid.ShowToggleBtn = false;
            // Columns and DataKeyField must be set before the grid is added, and the key makes
            // SelectedValues hold person ids as strings.
            InitGridColumns();
            // The grid asks m_grid_Refresh for each page of data.
            m_grid.RefreshExt += m_grid_Refresh;
            gridTableCell.Controls.Add(m_grid);
            gridTableRow.Cells.Add(gridTableCell);
            m_mainTable.Rows.Add(gridTableRow);

            var m_buttonsTableRow = new TableRow();
            var m_buttonsTableCell = new TableCell();
            m_buttonsTableCell.Width = new Unit(100, UnitType.Percentage);
            m_buttonsTableCell.Style[HtmlTextWriterStyle.TextAlign] = "right";

            m_addPerson.Text = PolishResources.Add;
            m_addPerson.Click += m_addPerson_Click;
            m_addPerson.CssClass = "CSS_Button";
            m_buttonsTableCell.Controls.Add(m_addPerson);

            m_changeWorkPlace.Text = PolishResources.AddParentItem;
            m_changeWorkPlace.Click += m_changeWorkPlace_Click;
            // ButtonStyle is read here, so changes made after CreateChildControls do not reach
            // these buttons.
            m_changeWorkPlace.CssClass = ButtonStyle;
            m_buttonsTableCell.Controls.Add(m_changeWorkPlace);

            m_removeWorkPlace.Text = PolishResources.Delete;
            m_removeWorkPlace.Click += m_removeWorkPlace_Click;
            m_removeWorkPlace.CssClass = ButtonStyle;
            m_buttonsTableCell.Controls.Add(m_removeWorkPlace);

            m_buttonsTableRow.Cells.Add(m_buttonsTableCell);
            m_mainTable.Rows.Add(m_buttonsTableRow);

            m_buttonsTableRow = new TableRow();
            m_buttonsTableCell = new TableCell();
            m_buttonsTableCell.Width = new Unit(100, UnitType.Percentage);
            m_buttonsTableCell.Style[HtmlTextWriterStyle.TextAlign] = "right";

            m_back.Text = PolishResources.Back;
            m_back.Click += m_back_Click;
            m_back.CssClass = ButtonStyle;
            m_buttonsTableCell.Controls.Add(m_back);

            m_back.Text = PolishResources.Back;
            m_back.CssClass = ButtonStyle;
            m_buttonsTableCell.Controls.Add(m_back);

            m_buttonsTableRow.Cells.Add(m_buttonsTableCell);
            m_mainTable.Rows.Add(m_buttonsTableRow);

            Controls.Add(m_mainTable);
        }

        /// <summary>
        /// Metoda obsługuje przycisk dodawania użytkowników do miejsca pracy.
        /// </summary>
        /// <param name="sender">Nieużywany.</param>
        /// <param name="e">Nieużywany.</param>
        private void m_addPerson_Click(object sender, EventArgs e)
        {
            // Both guards add their own user message on failure. Because && short-circuits, only
            // the first failing guard reports.
            if (IsUnitSelected() && CheckIfSelectedTreeItemIsNotUnderHierarchyAndNotHierarchyItself("Nie można przypisać pracowników do hierarchi lub jej podelementów w ramach innej hierarchi."))
            {
                int unitId;
                // Only a positive id from the selected node leads to navigation; otherwise the
                // click does nothing further.
                if ((unitId = TreeUtils.GetId(m_Tree.SelectedNode.Id)) > 0)
                {
                    // Opens the person search screen and passes the edited hierarchy id and the
                    // chosen unit id as string parameters.
                    var workplaceNavigation = new QueryArgNavigation();
                    workplaceNavigation.Key = "PersonSearch";
                    workplaceNavigation.CommandName = "PersonSearch";
                    workplaceNavigation.Params.Add("WorkPlaceHierarchyId", EditedHierarchyId.ToString());
                    workplaceNavigation.Params.Add("UnitId", unitId.ToString());

                    MoveNext(workplaceNavigation);
                }
            }
        }

        /// <summary>
        /// Metoda obsługuje przycisk anulowania.
        /// </summary>
        /// <param name="sender">Nieużywany.</param>
        /// <param name="e">Nieużywany.</param>
        private void m_back_Click(object sender, EventArgs e)
        {
            // Returns to the previous screen without saving anything.
            MovePrev();
        }

        /// <summary>
        /// Fills one page of the grid. aParams is set when the client SelectionChanged script
        /// refreshes the grid with UnitId and Path; when it is null, the unit and hierarchy come
        /// from ControlState instead.
        /// </summary>
        private void m_grid_Refresh(out int nAllItemCount, out DataTable oDataSource, int a_nPageSize, int a_nRowPosition, string a_strSortBy, string a_strSortOrder, IDictionary<string, string> aParams)
        {
            oDataSource = new DataTable();
            nAllItemCount = 0;
            int unitId = 0;
            // Defaults to the edited hierarchy, so paths without a hierarchy item query that
            // hierarchy.
            int hierarchyId = ControlState.EditedHierarchyID;

            if (aParams != null)
            {
                if (aParams.ContainsKey("UnitId"))
                {
                    unitId = TreeUtils.GetId(aParams["UnitId"]);
                }

                if (aParams.ContainsKey("Path"))
                {
                    // Commas in the client path are turned into '|', the separator SaveState also
                    // splits on, before TreeUtils inspects it.
                    var path = aParams["Path"].Replace(',', '|');
                    // If the path passes through a hierarchy item, the persons are read for that
                    // hierarchy; otherwise the edited hierarchy is used.
                    hierarchyId = TreeUtils.ContainsHierarchy(path) ? TreeUtils.GetHierarchyId(path) : ControlState.EditedHierarchyID;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(ControlState.TreeSelectionPath))
                {
                    hierarchyId = TreeUtils.ContainsHierarchy(ControlState.TreeSelectionPath) ? TreeUtils.GetHierarchyId(ControlState.TreeSelectionPath) : ControlState.EditedHierarchyID;
                    // The last item of the saved selection path is the selected unit.
                    unitId = TreeUtils.GetId(TreeUtils.GetLastItem(ControlState.TreeSelectionPath));
                }

                // Falls back to the last selected tree item when the path gave no positive unit
                // id.
                if (unitId <= 0 && !string.IsNullOrEmpty(ControlState.TreeSelectedItem))
                {
                    unitId = TreeUtils.GetId(ControlState.TreeSelectedItem);
                }
            }

            // Both ids must be positive; otherwise the grid receives an empty table and a count of
            // 0.
            if (hierarchyId > 0 && unitId > 0)
            {
                // Session "unitId" remembers the unit last shown. When a different unit is shown,
                // the page is reset to 1 in ControlState, the grid and the local row position, so
                // a new unit never opens on a page it may not have. On the first call the key is
                // null and nothing is reset.
                if (Page.Session["unitId"] != null && !Page.Session["unitId"].Equals(unitId))
                {
                    ControlState.CurrentPage = m_grid.CurrentPage = (a_nRowPosition = 1);
                }

                Page.Session["unitId"] = unitId;

                // The offset is (a_nRowPosition - 1) * a_nPageSize; for example, 3 and 5 skip 10
                // rows. The sort direction is ascending only when the order equals "asc", ignoring
                // case, and the total count comes back through nAllItemCount.
                var persons = PersonService.GetPersonForWorkPlace(hierarchyId, unitId, (a_nRowPosition - 1) * a_nPageSize, a_nPageSize, a_strSortBy, a_strSortOrder.Equals("asc", StringComparison.OrdinalIgnoreCase), out nAllItemCount);
                oDataSource = PersonService.GetDataTablePerson(persons);
            }

            // Set on both the filled and the empty table.
            oDataSource.Locale = CultureInfo.CurrentCulture;
        }

        /// <summary>
        /// Metoda obsługuje przycisk usunięcia przypisanego pracownika z miejsca pracy.
        /// </summary>
        /// <param name="sender">Nieużywany.</param>
        /// <param name="e">Nieużywany.</param>
        private void m_removeWorkPlace_Click(object sender, EventArgs e)
        {
            // At least one grid row must be selected, and the tree selection must not lie inside
            // another hierarchy.
            if (IsRowsSelected() && CheckIfSelectedTreeItemIsNotUnderHierarchyAndNotHierarchyItself("Nie można usunąć pracowników z hierarchi lub jej podelementów w ramach innej hierarchi."))
            {
                // Each selected person is handled with its own scoped event registrations.
                // Disposing them at the end of the iteration stops success handlers from piling up
                // across persons.
                foreach (string value in m_grid.SelectedValues)
                {
                    // On success, the person is loaded again by id and a message naming their
                    // first and last name is added.
                    using (DomainEvents.ActionSuccess.Register(() =>
                    {
                        int personId;
                        int.TryParse(value, out personId);
                        var person = PersonService.GetPersonById(personId);
                        string message = String.Format(PolishResources.DeleteUserWorkplaceRelation, person.FirstName, person.LastName);
                        AddMessage(message, VALIDATOR_TYPE.INFO);
                    }))
                    {
                        // Any domain error during this removal shows the generic error message.
                        using (DomainEvents.Error.Register(Error))
                        {
                            int personId, unitId;
                            if (int.TryParse(value, out personId))
                            {
                                // The unit comes from the selected tree node, and only positive
                                // ids lead to a removal.
                                if ((unitId = TreeUtils.GetId(m_Tree.SelectedNode.Id)) > 0)
                                {
                                    // The removal always uses EditedHierarchyId, not a hierarchy
                                    // found in the selection path.
                                    PersonService.RemoveWorkPlace(personId, EditedHierarchyId, unitId);
                                }
                            }
                        }
                    }
                }

                // Clearing the selection means the next SaveState stores no GridSelectedItem.
                m_grid.SelectedValues.Clear();
            }
        }

        /// <summary>
        /// Metoda obsługuje przycisk zmiany jednostki zatrudnienia.
        /// </summary>
        /// <param name="sender">Nieużywany.</param>
        /// <param name="e">Nieużywany.</param>
        private void m_changeWorkPlace_Click(object sender, EventArgs e)
        {
            // Exactly one row must be selected, because only one person's unit is changed.
            if (IsRowSelected() && CheckIfSelectedTreeItemIsNotUnderHierarchyAndNotHierarchyItself("Nie można zmienić jednostki zatrudnienia pracownikom z hierarchi w ramach innej hierarchi."))
            {
                var hierarchyUnitItemNavigation = new QueryArgNavigation();
                hierarchyUnitItemNavigation.Key = "HierarchyUnitItemEdit";
                hierarchyUnitItemNavigation.Params.Add("HierarchyId", EditedHierarchyId.ToString());
                // The single selected value is the person id, from the grid's DataKeyField.
                hierarchyUnitItemNavigation.Params.Add("PersonId", m_grid.SelectedValues[0]);

                MoveNext(hierarchyUnitItemNavigation);
            }
        }

        /// <summary>
        /// Metoda obsługuje przycisk wyszukania jednostki po tekście wprowadzonym do pola wyszukania.
        /// </summary>
        private void m_search_Click(object sender, EventArgs e)
        {
            // An empty or missing filter gives a parameter error and no lookup.
            if (m_treeSearchPanel.TreeFilter != null && !String.IsNullOrEmpty(m_treeSearchPanel.TreeFilter.Text))
            {
                int unitsCount;
                // Only the first unit matching the text is used; the total count in unitsCount is
                // not read.
                var unitId = UnitService.GetUnitsByParameters(null, null, m_treeSearchPanel.TreeFilter.Text, null, null, null, null, null, null, null, null, false, null, null, null, null, null, null, out unitsCount).FirstOrDefault()?.Id;
                if (unitId.HasValue)
                {
                    // Stores the tree id of the unit; FillControls in OnPreRender turns it into a
                    // selection path and selects it.
                    SearchItem = TreeUtils.FormatUnit(unitId.Value);
                }
                else
                {
                    AddMessage(PolishResources.SearchError, VALIDATOR_TYPE.USER);
                }
            }
            else
            {
                AddMessage(PolishResources.SearchParametersError, VALIDATOR_TYPE.USER);
            }
        }

        private void SearchButton_Click(object sender, EventArgs e)
        {
            if (m_treeLoginSearchPanel.TreeFilter != null && !String.IsNullOrEmpty(m_treeLoginSearchPanel.TreeFilter.Text))
            {
                // Looks up the unit holding the given user name, within the hierarchy stored in
                // ControlState.
                var unit = PersonService.GetWorkplace(m_treeLoginSearchPanel.TreeFilter.Text, ControlState.EditedHierarchyID);

                var unitId = unit?.Id;
                if (unitId.HasValue)
                {
                    SearchItem = TreeUtils.FormatUnit(unitId.Value);
                }
                else
                {
                    AddMessage("Nie znaleziono jednostki zawierającej podanego użytkownika.", VALIDATOR_TYPE.USER);
                }
            }
            else
            {
                AddMessage(PolishResources.SearchParametersError, VALIDATOR_TYPE.USER);
            }
        }

        /// <summary>
        /// Supplies tree children. With a_bSource true (the first load), it starts from TreeRoot's
        /// subordinates when TreeRoot is positive, or else from the roots of the edited hierarchy.
        /// For a node being expanded, it returns a unit's subordinates, or the roots of a hierarchy
        /// when the id is not a unit.
        /// </summary>
        private void m_Tree_Refresh(bool a_bSource, string a_strCurentID, Collection<string> a_lstPath, out Collection<ITreeViewItem> a_lstChildren)
        {
            var children = new Collection<ITreeViewItem>();
            var item = new TreeViewControlItem();
            // Starts as an empty list so the loop yields no children if no branch replaces it.
            IEnumerable<HierarchyItemDT> rootSubordinates = new List<HierarchyItemDT>();

            if (a_bSource)
            {
                if (TreeRoot > 0)
                {
                    rootSubordinates = HierarchyService.GetHierarchyItem(EditedHierarchyId, TreeRoot).Subordinates;
                }
                else
                {
                    // Makes sure EditedUnitHierarchy is loaded before its Roots are read.
                    UploadEditedHierarchy();
                    rootSubordinates = EditedUnitHierarchy.Roots;
                }
            }
            else
            {
                // TreeUtils.IsUnit decides whether the id names a unit or a nested hierarchy.
                rootSubordinates = TreeUtils.IsUnit(a_strCurentID) ?
                    HierarchyService.GetHierarchyItem(EditedHierarchyId, TreeUtils.GetId(a_strCurentID)).Subordinates :
                    HierarchyService.GetHierarchyById(TreeUtils.GetId(a_strCurentID)).Roots;
            }

            foreach (HierarchyItemDT unit in rootSubordinates)
            {
                item = new TreeViewControlItem();
                item.Id = unit.TreeId;
                item.Text = unit.DisplayName;
                // HasChildren comes from SubordinatesCount, so the tree can show an expander
                // before loading those children.
                item.HasChildren = unit.SubordinatesCount > 0;
                item.Expanded = true;
                children.Add(item);
            }

            a_lstChildren = children;
        }

        /// <summary>
        /// Metoda rejestruje skrypt klienta obsługujący zmianę zaznaczenia elementu w drzewku.
        /// </summary>
        private void RegisterSelectionChangedScript()
        {
            // Defines a global client function, SelectionChanged, which OnPreRender attaches to
            // the tree. It reads the selected id and the node path and calls the grid's client
            // refresh method with UnitId and Path, which arrive in m_grid_Refresh as aParams.
            var script = new StringBuilder();

            script.Append("<script>");
            script.Append("\nfunction SelectionChanged()");
            script.Append("\n {\n");
            script.AppendFormat(" var selectedItem = $(\"#{0}\").getSelectedId(); \n", m_Tree.ClientID);
            script.AppendFormat(" var node = $(\"#{0}\").getSelectedNode(); \n", m_Tree.ClientID);
            script.AppendFormat(" var selectionPath = node != null ? node.path : ''; \n");
            script.Append(" $(\"#" + m_grid.ClientID + "\")." + m_grid.ClientRefreshMethod + " ( [{name:'UnitId', value:selectedItem},{name:'Path', value:selectionPath}] ); \n");
            script.Append("\n}\n");
            script.Append("</script>");

            // ClientScriptManager keeps only the first block registered for this type and key, so
            // later registrations under the same key are ignored.
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "SelectionChanged", script.ToString());
        }

        /// <summary>
        /// Loads the hierarchy only while EditedUnitHierarchy is null, so repeated calls within a
        /// request do not query again.
        /// </summary>
        private void UploadEditedHierarchy()
        {
            if (EditedUnitHierarchy == null)
            {
                EditedUnitHierarchy = HierarchyService.GetHierarchyById(EditedHierarchyId);
            }
        }

        /// <summary>
        /// Sprawdza, czy wybrano element w drzewie występował jako podielement hierarchi.
        /// </summary>
        /// <param name="a_message">Wiadomość wyświetlana użytkownikowi jeśli element znajdował się jako podelement hierarchi.</param>
        private bool CheckIfSelectedTreeItemIsNotUnderHierarchyAndNotHierarchyItself(string a_message)
        {
            // Returns true unless the selected tree value contains a hierarchy item; in that case
            // it shows a_message and returns false. An empty selection passes.
            bool result = true;

            if (!string.IsNullOrEmpty(m_Tree.SelectedValue) && TreeUtils.ContainsHierarchy(m_Tree.SelectedValue))
            {
                result = false;
                AddMessage(a_message, VALIDATOR_TYPE.USER);
            }

            return result;
        }

        /// <summary>
        /// Metoda wypełnia kontrolki danymi.
        /// </summary>
        private void FillControls()
        {
            if (EditedUnitHierarchy != null)
            {
                // The name is HTML-encoded before it goes into the label.
                m_name.Text = HttpContext.Current.Server.HtmlEncode(EditedUnitHierarchy.Name);
            }

            // A pending search result is used once: it is turned into a selection path, selected
            // in the tree, then cleared.
            if (!string.IsNullOrEmpty(SearchItem) && EditedHierarchyId > 0)
            {
                ControlState.TreeSelectionPath = HierarchyService.GetHierarchySelectionPath(EditedHierarchyId, SearchItem);
                m_Tree.SetSelectedValue(ControlState.TreeSelectionPath);
                SearchItem = string.Empty;
            }

            // Restores the last selected item as the tree selection when the tree has none, for
            // example after a return from another screen.
            if (!string.IsNullOrEmpty(ControlState.TreeSelectedItem) && string.IsNullOrEmpty(m_Tree.SelectedValue))
            {
                ControlState.TreeSelectionPath = HierarchyService.GetHierarchySelectionPath(EditedHierarchyId, ControlState.TreeSelectedItem);
                m_Tree.SetSelectedValue(ControlState.TreeSelectionPath);
            }
        }

        /// <summary>
        /// Metoda inicjalizuje kolumny grida.
        /// </summary>
        private void InitGridColumns()
        {
            // Rows are keyed by "Id", and sorting starts on the last name column.
            m_grid.DataKeyField = "Id";
            var defaultSortByField = "LastName";
            m_grid.DefaultSortColumn = defaultSortByField;

            GridControlColumn gridColumn = new GridControlColumn();
            gridColumn.Sortable = true;
            gridColumn.Width = 200;
            gridColumn.DataField = defaultSortByField;
            gridColumn.HeaderText = PolishResources.LastName;
            m_grid.Columns.Add(gridColumn);

            gridColumn = new GridControlColumn();
            gridColumn.Sortable = true;
            gridColumn.Width = 200;
            gridColumn.DataField = "FirstName";
            gridColumn.HeaderText = PolishResources.FirstName;
            m_grid.Columns.Add(gridColumn);

            gridColumn = new GridControlColumn();
            gridColumn.Sortable = true;
            gridColumn.Width = 200;
            gridColumn.DataField = "PrimaryId";
            gridColumn.HeaderText = PolishResources.Identifier;
            m_grid.Columns.Add(gridColumn);

            // Adds the login column, the last of the four sortable, 200-wide columns.
            GridControlColumn gridColumn2 = new GridControlColumn();
            gridColumn2.Sortable = true;
            gridColumn2.Width = 200;
            gridColumn2.HeaderText = PolishResources.Login;
            gridColumn2.DataField = "Login";
            m_grid.Columns.Add(gridColumn2);
        }

        /// <summary>
        /// Metoda sprawdza czy wybrano jeden element z listy.
        /// </summary>
        private bool IsRowSelected()
        {
            bool result = true;

            // Anything other than exactly one selected row (zero or several) is rejected with a
            // message.
            if (m_grid.SelectedValues.Count != 1)
            {
                AddMessage(PolishResources.NotSingleRowSelected, VALIDATOR_TYPE.USER);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Metoda sprawdza, czy wybrano elementy z grida.
        /// </summary>
        private bool IsRowsSelected()
        {
            bool result = true;

            // An empty selection is rejected with a message.
            if (m_grid.SelectedValues.Count <= 0)
            {
                AddMessage(PolishResources.RowNotSelected, VALIDATOR_TYPE.USER);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Metoda sprawdza, czy użytkownik wybrał jednostkę.
        /// </summary>
        private bool IsUnitSelected()
        {
            bool result = true;

            // An empty tree selection is rejected with a message.
            if (string.IsNullOrEmpty(m_Tree.SelectedValue))
            {
                result = false;
                AddMessage(PolishResources.UnitNoSelected, VALIDATOR_TYPE.USER);
            }

            return result;
        }

        /// <summary>
        /// A positive EditedHierarchyId that is already set wins. Otherwise the id saved in
        /// ControlState is used, which keeps the hierarchy across postbacks.
        /// </summary>
        private void LoadEditedHierarchyId()
        {
            if (EditedHierarchyId <= 0 && ControlState.EditedHierarchyID > 0)
            {
                EditedHierarchyId = ControlState.EditedHierarchyID;
            }
        }

        /// <summary>
        /// Restores the grid and label from ControlState, then recovers EditedHierarchyId.
        /// </summary>
        protected override void LoadState()
        {
            base.LoadState();

            // An existing label text is kept, and only an empty one is filled from state.
            m_name.Text = string.IsNullOrEmpty(m_name.Text) ? ControlState.Name : m_name.Text;
            // The stored direction maps to "asc" or "desc"; when none is stored, the grid keeps
            // its current order.
            m_grid.SortOrder = ControlState.IsSortingAscending.HasValue ? ControlState.IsSortingAscending.Value ? "asc" : "desc" : m_grid.SortOrder;
            m_grid.SortName = ControlState.SortByField;

            if (!string.IsNullOrEmpty(ControlState.GridSelectedItem))
            {
                m_grid.SetSelectedValue(ControlState.GridSelectedItem);
            }
            // Paging values are applied only when positive, so the defaults stay otherwise.
            if (ControlState.RecordPerPage.HasValue && ControlState.RecordPerPage.Value > 0)
            {
                m_grid.RecordPerPage = ControlState.RecordPerPage;
            }
            if (ControlState.CurrentPage.HasValue && ControlState.CurrentPage.Value > 0)
            {
                m_grid.CurrentPage = ControlState.CurrentPage;
            }

            LoadEditedHierarchyId();
        }

        /// <summary>
        /// Reads navigation parameters on the first request only; on postbacks it returns early and
        /// state comes from LoadState. "ID" sets the hierarchy, and "AddWorkPlaceResult" reports
        /// the outcome of adding a workplace.
        /// </summary>
        public override void InitControl(QueryArgNavigation a_NavigationArg)
        {
            base.InitControl(a_NavigationArg);

            if (Page.IsPostBack)
            {
                return;
            }

            foreach (var navigationParam in a_NavigationArg.Params)
            {
                switch (navigationParam.Key)
                {
                    case "ID":
                        int hierarchyId;
                        // A value that cannot be parsed leaves hierarchyId at 0.
                        int.TryParse(navigationParam.Value, out hierarchyId);
                        EditedHierarchyId = hierarchyId;
                        break;
                    case "AddWorkPlaceResult":
                        // Raising the event inside scoped registrations turns the result into
                        // exactly one message: success or error.
                        using (DomainEvents.ActionSuccess.Register(SetWorkPlaceSuccess))
                        {
                            using (DomainEvents.Error.Register(Error))
                            {
                                bool addWorkPlaceResult;
                                // A value that cannot be parsed counts as false and shows the
                                // error message.
                                bool.TryParse(navigationParam.Value, out addWorkPlaceResult);
                                if (addWorkPlaceResult)
                                {
                                    DomainEvents.ActionSuccess.Raise();
                                }
                                else
                                {
                                    DomainEvents.Error.Raise();
                                }
                            }
                        }

                        break;
                    default:
                        break;
                }
            }

            // Loads the hierarchy for the id just read, if it is not already loaded.
            UploadEditedHierarchy();
        }

        /// <summary>
        /// Registers the client script, recovers the hierarchy id and loads the hierarchy early in
        /// the life cycle, before the tree asks for its first nodes.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            RegisterSelectionChangedScript();
            LoadEditedHierarchyId();
            UploadEditedHierarchy();

            // Registers this control's TreeRoot property with ClaimDrivenModifier under a
            // ClaimUnitRestriction expression. When TreeRoot ends up positive, m_Tree_Refresh
            // starts the tree at that unit.
            ClaimDrivenModifier.AddControlToModify(this.ClientID, "TreeRoot",
                new ClaimsDrivenModifierExpression("VIP_HUNT_LCL_EDT", ExpressionType.ClaimUnitRestriction));
        }

        /// <summary>
        /// Saves state first, then attaches the client selection function and fills the controls.
        /// FillControls' tree selection therefore happens after SaveState has run.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            SaveState();
            m_Tree.SelectionChanged = "SelectionChanged";
            FillControls();
        }

        /// <summary>
        /// Copies the current view into ControlState so LoadState can rebuild it.
        /// </summary>
        protected override void SaveState()
        {
            base.SaveState();

            ControlState.Name = m_name.Text;
            ControlState.EditedHierarchyID = EditedHierarchyId;

            if (!string.IsNullOrEmpty(m_Tree.SelectedValue))
            {
                // Keeps only the last segment of the '|'-separated selected value; for example,
                // "a|b|c" gives "c". With no selection the previous value stays.
                ControlState.TreeSelectedItem = m_Tree.SelectedValue.Split('|').LastOrDefault();
            }
            ControlState.SortByField = m_grid.SortName;
            // Null when the grid has no sort order; LoadState then keeps the grid's own order.
            ControlState.IsSortingAscending = m_grid.SortOrder?.Equals("asc", StringComparison.OrdinalIgnoreCase);
            ControlState.RecordPerPage = m_grid.RecordPerPage;
            // Only the first selected row is remembered.
            ControlState.GridSelectedItem = m_grid.SelectedValues.Count > 0 ? m_grid.SelectedValues[0] : null;
            ControlState.CurrentPage = m_grid.CurrentPage;
        }

        #region Rejestracja Delegatów na Eventy

        /// <summary>
        /// Shows the generic error message; assigned in the constructor.
        /// </summary>
        private Action Error;

        /// <summary>
        /// Shows the workplace-saved message; assigned in the constructor.
        /// </summary>
        private Action SetWorkPlaceSuccess;

        #endregion Rejestracja Delegatów na Eventy
    }
}
