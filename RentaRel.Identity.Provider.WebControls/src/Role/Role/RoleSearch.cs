/*
 * Builds a role search screen: a criteria box with name, symbol, activity and type filters,
 * toolbar buttons, and a result grid driven by a SearchPanel. Filter values and the grid's sort,
 * paging and selection are copied into a RoleStateItem by SaveState and back by LoadState.
 * FindItems reads the filters from that state, not from the inputs, turns the dropdown codes into
 * nullable booleans for RoleService.Find, and adds display text to the returned table. The nested
 * ITemplate classes create the inputs and buttons and store them in the owner's fields; delete,
 * edit, new and show act on the grid's selected Id.
 */
using System;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Framework.Web.WebControls;
using System.Data;
using RentaRel.Identity.Provider.WebControls.Role.Resources;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Framework;
using RentaRel.Framework.Web.Core.Navigation;
using Vip.DomainModel.Events;
using Role.ServiceLayer;
using Role.ServiceLayer.Interfaces;

namespace RentaRel.Identity.Provider.WebControls.Role.Role {
    /// <summary>
    /// Search control for roles; child inputs are assigned by the nested templates, so LoadState
    /// and SaveState call EnsureChildControls before touching them.
    /// </summary>
    public class RoleSearch : ClaimDrivenControl, IControlState<RoleStateItem> {
        /// <summary>
        /// Backing field for ControlState; created lazily by its getter.
        /// </summary>
        private RoleStateItem m_controlState;

        protected SearchPanel m_searchPanel;
        protected TextBoxControlExt m_roleNameTb;
        protected TextBoxControlExt m_roleSymbolTb;
        protected DropDownListControl m_active;
        protected DropDownListControl m_type;
        protected System.Web.UI.WebControls.Button m_newButton;
        protected System.Web.UI.WebControls.Button m_showButton;
        protected System.Web.UI.WebControls.Button m_deleteButton;
        protected System.Web.UI.WebControls.Button m_editButton;
        protected DialogBoxControl m_confirm;

        /// <summary>
        /// Built in the constructor and registered with domain events only for the duration of a
        /// delete; Error is the RemoveError handler.
        /// </summary>
        private readonly Action DeleteSuccess;
		private readonly Action Error;

        public string LabelStyle { get; set; }

        public string TextBoxStyle { get; set; }

        public string ButtonStyle { get; set; }

        public string DropDownStyle { get; set; }

        /// <summary>
        /// Resolved through ObjectBuilder on every access; this control keeps no reference to the
        /// service.
        /// </summary>
        private static IRoleServices RoleService
        {
            get { return ObjectBuilder.GetInstance<IRoleServices>(); }
        }
	    #region IControlState<RoleStateItem> Members

        /// <summary>
        /// The getter creates a default state with ResultPanelVisible true when none exists, so a
        /// null assigned through the setter is replaced by a fresh default on the next read.
        /// </summary>
        public RoleStateItem ControlState {
            get {
                if ( m_controlState == null ) {
                    m_controlState = new RoleStateItem() {ResultPanelVisible = true};
                }
                return m_controlState;
            }
            set {
                m_controlState = value;
            }
        }

        #endregion

        /// <summary>
        /// Default CSS classes; the templates and SearchPanel read these when child controls are
        /// built, so they must be set before CreateChildControls runs to take effect.
        /// </summary>
        public RoleSearch() {
            LabelStyle = "CSS_Label";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";
            DropDownStyle = "CSS_DropDown";
            Error = () => AddMessage(PolishResources.ErrorOccuredMsg, VALIDATOR_TYPE.ERROR);
            DeleteSuccess = () => AddMessage(PolishResources.DeleteRoleMsg, VALIDATOR_TYPE.SUCCESS);
        }

        /// <summary>
        /// Clears and rebuilds the child tree: the SearchPanel with its three templates, FindItems
        /// as the data source, and four sortable grid columns.
        /// </summary>
        protected override void CreateChildControls() {
            Controls.Clear();
            base.CreateChildControls();
            m_searchPanel = new SearchPanel() {
                ID = "m_searchPanel",
                CriteriaBoxTemplate = new CriteriaBoxTemplate { Owner = this },
                GeneralToolbarTemplate = new GeneralToolbarTemplate { Owner = this },
                SelectedItemToolbarTemplate = new SelectedItemToolbarTemplate { Owner = this },
                SearchErrorDomainEvent = DomainEvents.SearchError,
                FindItemsDelegate = FindItems,
                LabelClass = LabelStyle,
                ButtonClass = ButtonStyle
            };
            // Validating can cancel a search on bad text input; Validated saves state, which
            // FindItems depends on because it reads the filters from ControlState rather than from
            // the inputs.
            m_searchPanel.ValidatingCriteria += m_searchPanel_ValidatingCriteria;
            m_searchPanel.ValidatedCriteria += m_searchPanel_ValidatedCriteria;

            Controls.Add(m_searchPanel);

            var grid = m_searchPanel.ResultGrid;
            // Grid selections hold values of the Id column; delete converts the first one to an
            // integer and edit and show pass it as the Id navigation parameter.
            grid.DataKeyField = "Id";

            var col = new GridControlColumn { Sortable = true, Width = 400, DataField = "Name", HeaderText = PolishResources.RoleName };
            grid.Columns.Add(col);
            // Name is the default sort column when no sort has been chosen.
            grid.DefaultSortColumn = col.DataField;

            col = new GridControlColumn { Width = 200, Sortable = true, DataField = "Symbol", HeaderText = PolishResources.RoleSymbol };
            grid.Columns.Add(col);

            // ActiveText is not in the service data; FindItems adds it, and a sort on it is sent
            // to the service as IsActive.
            col = new GridControlColumn { Width = 150, Sortable = true, DataField = "ActiveText", HeaderText = PolishResources.Activity };
            grid.Columns.Add(col);

            col = new GridControlColumn { Width = 100, Sortable = true, DataField = "Type", HeaderText = PolishResources.Type };
            grid.Columns.Add(col);
        }

        /// <summary>
        /// Options and selections are bound on every prerender, and the show button, created
        /// visible by its template, is hidden here.
        /// </summary>
        protected override void OnPreRender(EventArgs a_e) {
            base.OnPreRender(a_e);
            BindData();
            m_showButton.Visible = false;
        }

		/// <summary>
		/// Pushes the persisted state back into the inputs and grid.
		/// </summary>
		protected override void LoadState() {
			base.LoadState();
            EnsureChildControls();
            m_roleNameTb.Text = ControlState.Name;
            m_roleSymbolTb.Text = ControlState.Symbol;
            m_searchPanel.ResultPanelVisible = ControlState.ResultPanelVisible;
            m_active.SelectedValue = ControlState.Activity;
            m_type.SelectedValue = ControlState.isGroupType;

			//grid states
			var grid = m_searchPanel.ResultGrid;

			// Null keeps the grid's current order; true gives "asc" and false gives "desc".
			grid.SortOrder = ControlState.IsSortingAscending.HasValue
								? ControlState.IsSortingAscending.Value ? "asc" : "desc"
								: grid.SortOrder;
			grid.SortName = ControlState.SortByField;

			if (!String.IsNullOrEmpty(ControlState.GridSelectedItem)) {
				grid.SetSelectedValue(ControlState.GridSelectedItem);
			}
			// Only a positive page size is applied, so null or 0 leaves the grid's own value.
			if (ControlState.RecordPerPage.HasValue) {
				if (ControlState.RecordPerPage.Value > 0) {
					grid.RecordPerPage = ControlState.RecordPerPage;
				}
			}
			// The same positive check applies to the current page.
			if (ControlState.CurrentPageList.HasValue) {
				if (ControlState.CurrentPageList.Value > 0) {
					grid.CurrentPage = ControlState.CurrentPageList;
				}
			}
		}

		/// <summary>
		/// Copies the inputs and grid state into ControlState; the mirror of LoadState.
		/// </summary>
		protected override void SaveState() {
			base.SaveState();
            EnsureChildControls();
            ControlState.Name = m_roleNameTb.Text;
            ControlState.Symbol = m_roleSymbolTb.Text;            
            ControlState.ResultPanelVisible = m_searchPanel.ResultPanelVisible;
            ControlState.Activity = m_active.SelectedValue;
            ControlState.isGroupType = m_type.SelectedValue;

			//grid states
			var grid = m_searchPanel.ResultGrid;
			ControlState.SortByField = grid.SortName;
			// Compared ignoring case, so "ASC" stores true and any other non-null order such as
			// "desc" stores false.
			ControlState.IsSortingAscending = grid.SortOrder == null ? (bool?) null : grid.SortOrder.Equals("asc", StringComparison.OrdinalIgnoreCase);
			ControlState.RecordPerPage = grid.RecordPerPage;
			// Only the first selected value is kept; an empty selection stores null, which
			// LoadState then skips.
			ControlState.GridSelectedItem = grid.SelectedValues.Count > 0 ? grid.SelectedValues[0] : null;
			ControlState.CurrentPageList = grid.CurrentPage;
		}

        /// <summary>
        /// Fills the two dropdowns and reapplies the stored selections after the options are added
        /// so the codes match an option.
        /// </summary>
        private void BindData() {            
            // These codes are what FindItems maps: "0" means active, "1" inactive, "-1" no filter.
            m_active.AddOptionDefault("-1", PolishResources.All);
            m_active.AddOption("0", PolishResources.Yes);
            m_active.AddOption("1", PolishResources.No);

            // Type codes: "G" group, "R" role, "-1" no filter.
            m_type.AddOptionDefault("-1", PolishResources.All);
            m_type.AddOption("R", PolishResources.Role);
            m_type.AddOption("G", PolishResources.Group);

            // Attaches the confirmation dialog to the delete button's rendered client id.
            m_confirm.ElementID = m_deleteButton.ClientID;

            m_active.SelectedValue = ControlState.Activity;
            m_type.SelectedValue = ControlState.isGroupType;
        }

		#region Event Handling
        /// <summary>
        /// Does nothing without a selected row. State is saved first, then the three domain-event
        /// handlers are registered in using blocks, so they exist only while Remove runs and report
        /// its outcome as a message.
        /// </summary>
        private void DeleteButtonClick(Object a_sender, EventArgs a_e) {
            if (m_searchPanel.IsRowSelected()) {
                SaveState();
                using (DomainEvents.ActionSuccess.Register(DeleteSuccess))
                using (DomainEvents.RemoveError.Register(Error))
                using (DomainEvents.CantDeleteCauseIsRelated.Register(() => { AddMessage(PolishResources.CantDeleteRoleCauseIsRelatedToAppOrProfile, VALIDATOR_TYPE.ERROR); })) {

                    // Convert.ToInt32 throws if the selected key is not numeric; the selection is
                    // cleared after a Remove that returns.
                    RoleService.Remove(Convert.ToInt32(m_searchPanel.ResultGrid.SelectedValues[0]));
                    m_searchPanel.ResultGrid.SelectedValues.Clear();
                }
            }
        }

        /// <summary>
        /// Opens the RoleEdit target for the selected Id with Editable set to true.
        /// </summary>
        private void EditButtonClick(Object a_sender, EventArgs a_e) {
            if (m_searchPanel.IsRowSelected()) {
				var nav = new QueryArgNavigation();
				nav.Key = "RoleEdit";
				nav.CommandName = "RoleEdit";
				nav.Params.Add("Id", m_searchPanel.ResultGrid.SelectedValues[0]);
				nav.Params.Add("Editable", "true");
				MoveNext(nav);
            }
        }

        /// <summary>
        /// Needs no selection; it passes Id -1 with Editable true to the same RoleEdit target.
        /// </summary>
        private void NewButtonClick(Object a_sender, EventArgs a_e) {
				var nav = new QueryArgNavigation();
				nav.Key = "RoleEdit";
				nav.CommandName = "RoleEdit";
				nav.Params.Add("Id", "-1");
				nav.Params.Add("Editable", "true");
				MoveNext(nav);
        }

        /// <summary>
        /// Same navigation as edit but with Editable false; its button is hidden in OnPreRender.
        /// </summary>
        private void ShowButtonClick(Object a_sender, EventArgs a_e) {
            if (m_searchPanel.IsRowSelected()) {
				var nav = new QueryArgNavigation();
				nav.Key = "RoleEdit";
				nav.CommandName = "RoleEdit";
				nav.Params.Add("Id", m_searchPanel.ResultGrid.SelectedValues[0]);
				nav.Params.Add("Editable", "false");
				MoveNext(nav);
            }
        }
		#endregion

		#region BindingFunctions
        /// <summary>
        /// Called by SearchPanel with paging and sort arguments. Example: Activity "0" and
        /// isGroupType "R" give isActive true and isGroup false; "-1" or any unknown code gives
        /// null, passed to Find as no filter.
        /// </summary>
        private DataTable FindItems(Int32? a_firstIndex, Int32? a_maxCount, String a_sortedProperty, Boolean? a_sortAscending, out Int32 a_allItemCount) {            
            DataTable resultTable;

			bool? isActive;
            switch (ControlState.Activity) {
                case "0": { isActive = true; } break;
                case "1": { isActive = false; } break;
                default: { isActive = null; } break;
            }
			bool? isGroup;
            switch (ControlState.isGroupType) {
                case "G": { isGroup = true; } break;
                case "R": { isGroup = false; } break;
                default: { isGroup = null; } break;
            }
            // The grid sorts by the display column ActiveText, which the service knows as
            // IsActive.
            if (a_sortedProperty == "ActiveText") { a_sortedProperty = "IsActive"; }

            // Passes the name and symbol filters and ConstraintApplications from the base control;
            // Find fills the total count used for paging.
            var listResult = RoleService.Find(ControlState.Name, ControlState.Symbol,
                isActive, isGroup,
                ConstraintApplications, a_firstIndex, 
                a_maxCount, a_sortedProperty, 
                a_sortAscending, out a_allItemCount);


            resultTable = RoleService.ConvertListToDataTable(listResult);
            if (resultTable != null)
            {
                // Display text is produced only when the table has IsActive: ActiveText is added
                // and Type is overwritten in place with its label.
                if (resultTable.Columns.Contains("IsActive")) {
                    resultTable.Columns.Add("ActiveText");
                    foreach (DataRow row in resultTable.Rows) {
                        bool val;
                        // A DBNull cell gives an empty string, TryParse fails, and val stays
                        // false, so the row shows No; "True" or "true" shows Yes.
                        bool.TryParse((row["IsActive"] ?? String.Empty).ToString(), out val);
                        row["ActiveText"] = val ? PolishResources.Yes : PolishResources.No;
                        // Only "G" shows as Group; any other Type value shows as Role.
                        row["Type"] = row["Type"].ToString() == "G" ? PolishResources.Group : PolishResources.Role;
                    }
                }
            }
            return resultTable;
        }
		#endregion

        /// <summary>
        /// The || short-circuits, so when the name fails the symbol is not validated and the name's
        /// message is reported; when both pass, msg holds the symbol validator's output.
        /// </summary>
        private void m_searchPanel_ValidatingCriteria(object sender, ValidatingCriteriaEventArgs e) {
            string msg;
            e.Cancel = (!m_roleNameTb.Validate(out msg) || !m_roleSymbolTb.Validate(out msg));
            e.Message = msg;
        }

        private void m_searchPanel_ValidatedCriteria(object sender, System.EventArgs e) {
            SaveState();
        }

        #region Nested classes

        /// <summary>
        /// Builds a two-row, full-width table of label and input pairs at 15% and 35% widths and
        /// stores the inputs in the owner; name allows 50 characters, symbol 20.
        /// </summary>
        class CriteriaBoxTemplate : System.Web.UI.ITemplate {
            public RoleSearch Owner;

            public void InstantiateIn(System.Web.UI.Control container) {
                System.Web.UI.WebControls.Table table = new System.Web.UI.WebControls.Table() { Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage) };
                table.Style[System.Web.UI.HtmlTextWriterStyle.TextAlign] = "left";
                table.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage); //To prevent Chrome problem with rendering width %
                table.CellSpacing = 2;
                table.CellPadding = 2;

                System.Web.UI.WebControls.TableRow row = new System.Web.UI.WebControls.TableRow();

                var cell = new System.Web.UI.WebControls.TableCell() { CssClass = Owner.LabelStyle, Width = new System.Web.UI.WebControls.Unit(15, System.Web.UI.WebControls.UnitType.Percentage) };
                var label = new System.Web.UI.WebControls.Label() { Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage), Text = PolishResources.RoleName + ":" };
                cell.Controls.Add(label);
                row.Cells.Add(cell);

                Owner.m_roleNameTb = new TextBoxControlExt();
                Owner.m_roleNameTb.ID = "m_roleNameTb";
                Owner.m_roleNameTb.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
                Owner.m_roleNameTb.CssClass = Owner.TextBoxStyle;
                Owner.m_roleNameTb.MaxLength = 50;
                cell = new System.Web.UI.WebControls.TableCell() { CssClass = Owner.LabelStyle, Width = new System.Web.UI.WebControls.Unit(35, System.Web.UI.WebControls.UnitType.Percentage) };
                cell.Controls.Add(Owner.m_roleNameTb);
                row.Cells.Add(cell);

                cell = new System.Web.UI.WebControls.TableCell() { CssClass = Owner.LabelStyle, Width = new System.Web.UI.WebControls.Unit(15, System.Web.UI.WebControls.UnitType.Percentage) };
                label = new System.Web.UI.WebControls.Label() { Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage), Text = PolishResources.RoleSymbol + ":" };
                cell.Controls.Add(label);
                row.Cells.Add(cell);

                Owner.m_roleSymbolTb = new TextBoxControlExt();
                Owner.m_roleSymbolTb.ID = "m_roleSymbolTb";
                Owner.m_roleSymbolTb.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
                Owner.m_roleSymbolTb.CssClass = Owner.TextBoxStyle;
                Owner.m_roleSymbolTb.MaxLength = 20;
                cell = new System.Web.UI.WebControls.TableCell() { CssClass = Owner.LabelStyle, Width = new System.Web.UI.WebControls.Unit(35, System.Web.UI.WebControls.UnitType.Percentage) };
                cell.Controls.Add(Owner.m_roleSymbolTb);
                row.Cells.Add(cell);
                table.Rows.Add(row);
                row = new System.Web.UI.WebControls.TableRow();

                cell = new System.Web.UI.WebControls.TableCell() { CssClass = Owner.LabelStyle, Width = new System.Web.UI.WebControls.Unit(15, System.Web.UI.WebControls.UnitType.Percentage) };
                label = new System.Web.UI.WebControls.Label() { Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage), Text = PolishResources.Activity + ":" };
                cell.Controls.Add(label);
                row.Cells.Add(cell);

                cell = new System.Web.UI.WebControls.TableCell() { CssClass = Owner.LabelStyle };
                Owner.m_active = new DropDownListControl();
                Owner.m_active.ID = "m_active";
                Owner.m_active.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
                cell.Controls.Add(Owner.m_active);
                row.Cells.Add(cell);

                cell = new System.Web.UI.WebControls.TableCell() { CssClass = Owner.LabelStyle, Width = new System.Web.UI.WebControls.Unit(15, System.Web.UI.WebControls.UnitType.Percentage) };
                label = new System.Web.UI.WebControls.Label() { Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage), Text = PolishResources.Type + ":" };
                cell.Controls.Add(label);
                row.Cells.Add(cell);

                cell = new System.Web.UI.WebControls.TableCell() { CssClass = Owner.LabelStyle };
                Owner.m_type = new DropDownListControl();
                Owner.m_type.ID = "m_type";
                Owner.m_type.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
                cell.Controls.Add(Owner.m_type);
                row.Cells.Add(cell);

                table.Rows.Add(row);

                container.Controls.Add(table);
            }
        }

        /// <summary>
        /// Adds the New button and wires it to the owner's NewButtonClick.
        /// </summary>
        class GeneralToolbarTemplate : System.Web.UI.ITemplate {
            public RoleSearch Owner;

            public void InstantiateIn(System.Web.UI.Control container) {
                Owner.m_newButton = new System.Web.UI.WebControls.Button();
                Owner.m_newButton.ID = "m_newButton";
                Owner.m_newButton.Text = PolishResources.NewRole;
                Owner.m_newButton.CssClass = Owner.ButtonStyle;
                Owner.m_newButton.Click += Owner.NewButtonClick;
                container.Controls.Add(Owner.m_newButton);
            }
        }

        /// <summary>
        /// Adds the delete confirmation dialog and the delete, edit and show buttons, each wired to
        /// the owner's handler; BindData later links the dialog to the delete button.
        /// </summary>
        class SelectedItemToolbarTemplate : System.Web.UI.ITemplate {
            public RoleSearch Owner;

            public void InstantiateIn(System.Web.UI.Control container) {
                Owner.m_confirm = new DialogBoxControl();
                Owner.m_confirm.UsePostBack = true;
                Owner.m_confirm.ID = "m_confirm";
                Owner.m_confirm.Visible = true;
                Owner.m_confirm.OKText = PolishResources.Yes;
                Owner.m_confirm.CancelText = PolishResources.Cancel;
                Owner.m_confirm.Title = PolishResources.Confirm;
                Owner.m_confirm.Text = PolishResources.DeleteRoleConfirm;
                Owner.m_confirm.Type = eDialogType.ConfirmationDialog;
                Owner.m_confirm.BoxHeight = 120;
                Owner.m_confirm.Draggable = false;
                Owner.m_confirm.Resizable = false;
                container.Controls.Add(Owner.m_confirm);

                Owner.m_deleteButton = new System.Web.UI.WebControls.Button();
                Owner.m_deleteButton.ID = "m_deleteButton";
                Owner.m_deleteButton.Text = PolishResources.Delete;
                Owner.m_deleteButton.Visible = true;
                Owner.m_deleteButton.CssClass = Owner.ButtonStyle;
                Owner.m_deleteButton.Click += Owner.DeleteButtonClick;
                container.Controls.Add(Owner.m_deleteButton);

                Owner.m_editButton = new System.Web.UI.WebControls.Button();
                Owner.m_editButton.ID = "m_editButton";
                Owner.m_editButton.Text = PolishResources.Edit;
                Owner.m_editButton.Visible = true;
                Owner.m_editButton.CssClass = Owner.ButtonStyle;
                Owner.m_editButton.Click += Owner.EditButtonClick;
                container.Controls.Add(Owner.m_editButton);

                Owner.m_showButton = new System.Web.UI.WebControls.Button();
                Owner.m_showButton.ID = "m_showButton";
                Owner.m_showButton.Text = PolishResources.Show;                
                Owner.m_showButton.Visible = true;
                Owner.m_showButton.CssClass = Owner.ButtonStyle;
                Owner.m_showButton.Click += Owner.ShowButtonClick;
                container.Controls.Add(Owner.m_showButton);
            }
        }

        #endregion
    }

    /// <summary>
    /// Persisted snapshot of the search filters and grid state used by RoleSearch's SaveState and
    /// LoadState.
    /// </summary>
    public class RoleStateItem : IPersistedState {
        /// <summary>
        /// Only a positive page size or page number is applied back to the grid.
        /// </summary>
        public Int32? RecordPerPage { get; set; }
        public Int32? CurrentPageList { get; set; }
        public String GridSelectedItem { get; set; }

		public int Id { get; set; }
        public String Name { get; set; }
        public String Symbol { get; set; }
        public Boolean ResultPanelVisible { get; set; }
        public Boolean Editable { get; set; }
        private String m_activity;
        // -1 - all, 0 - yes (true), 1 - no (false)
        public String Activity {
            // A null or empty value reads as "-1", so FindItems treats it as no activity filter.
            get {
                return String.IsNullOrEmpty(m_activity) ? "-1" : m_activity;
            }
            set {
                m_activity = value;
            }
        }
        private String m_isGroupType;
        // -1 - all, G - Group (true), R - Role (false)
        public String isGroupType {
            get {
                // A null or empty value reads as "-1", so FindItems treats it as no type filter.
                return String.IsNullOrEmpty(m_isGroupType) ? "-1" : m_isGroupType;
            }
            set {
                m_isGroupType = value;
            }
        }
		public String SortByField { get; set; }
		/// <summary>
		/// Null means no stored order; LoadState then keeps the grid's own order.
		/// </summary>
		public Boolean? IsSortingAscending { get; set; }
    }
}
