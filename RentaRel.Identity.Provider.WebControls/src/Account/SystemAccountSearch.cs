/*
 * A system-account search control builds a SearchPanel with a criteria box, two toolbars and a
 * three-column result grid, and keeps its inputs in a SystemAccountStateItem. SaveState copies the
 * text boxes and grid settings into that state item, and LoadState copies them back. FindItems
 * reads the criteria from the state item rather than from the text boxes, so a search uses the
 * values saved after the last successful validation. The toolbar buttons either navigate to the
 * "SystemAccountEdit" target with an Id and an Editable flag, or remove the selected account
 * through the service layer. The template classes assign the owner's text box, button and dialog
 * fields, so those fields stay null until the panel instantiates the templates.
 */
#region

using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Account.ServiceLayer;
using Account.ServiceLayer.Interfaces;
using RentaRel.Framework;
using RentaRel.Framework.Web.Core.Navigation;
using Vip.DomainModel.Events;
using RentaRel.Identity.Provider.WebControls.Account.Resources;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Framework.Web.Core;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Framework.Web.WebControls;
using Table=System.Web.UI.WebControls.Table;
using Vip.DomainModel;

#endregion

namespace RentaRel.Identity.Provider.WebControls.Account
{
    public class SystemAccountSearch : ScriptedMessageControl, 
                                 RentaRel.Framework.Web.Core.Navigation.QueryNavigator.IControlState<SystemAccountStateItem>
    {
        #region DEFINITIONS

        /// <summary>
        /// Backing field for ControlState; the getter replaces null with a default item, so null
        /// here only means none has been created or assigned yet.
        /// </summary>
        private SystemAccountStateItem m_ControlState = null;
        protected SearchPanel m_searchPanel;
        protected TextBoxControlExt m_AccSystemNameTB;
        protected TextBoxControlExt m_AccLoginNameTB;
        protected TextBoxControlExt m_AccContactFirstNameTB;
        protected TextBoxControlExt m_AccContactSurnameTB;
        protected Button m_NewButton;
        protected Button m_ShowButton;
        protected Button m_EditButton;
        protected Button m_RemoveButton;
        private DialogBoxControl m_confirm;

        #endregion

        #region PROPERTIES

        public string LabelStyle { get; set; }
        public string TextBoxStyle { get; set; }
        public string ButtonStyle { get; set; }
        public string TextStyle { get; set; }

        /// <summary>
        /// Resolved through ObjectBuilder on every access rather than cached, so each call such as
        /// FindItems or RemoveClick asks for the instance again.
        /// </summary>
        private static ISystemAccountServiceLayer AccService
        {
            get { return RentaRel.Framework.ObjectBuilder.GetInstance<ISystemAccountServiceLayer>(); }
        }

        /// <summary>
        /// Lazily creates a default state with ResultPanelVisible set to true, so LoadState,
        /// SaveState and FindItems never see null; assigning null makes the next read create a
        /// fresh default item.
        /// </summary>
        public SystemAccountStateItem ControlState
        {
            get
            {
                if (m_ControlState == null)
                    m_ControlState = new SystemAccountStateItem {ResultPanelVisible = true};

                return m_ControlState;
            }
            set { m_ControlState = value; }
        }

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// The default CSS class names are read when CreateChildControls runs and when the
        /// templates are instantiated, so any override must be set before then. The remove actions
        /// are built here because the readonly fields can only be assigned in a constructor.
        /// </summary>
        public SystemAccountSearch()
        {
            LabelStyle = "CSS_Label";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";
            TextStyle = "CSS_Text";
            RemoveError = () => AddMessage(PolishResources.RemoveError, VALIDATOR_TYPE.ValidatorError);
            RemoveSuccess = () => AddMessage(PolishResources.RemoveSuccess, VALIDATOR_TYPE.ValidatorValid);
        }

        #endregion

        #region PROTECTED METHODS

        /// <summary>
        /// Clearing first keeps a repeated call from adding a second search panel. Each template
        /// gets Owner = this so it can fill the owner's text box, button and dialog fields when the
        /// panel instantiates it.
        /// </summary>
        protected override void CreateChildControls()
        {
            Controls.Clear();
            m_searchPanel = new SearchPanel
                              {
                                  ID = "m_searchPanel",
                                  CriteriaBoxTemplate = new CriteriaBoxTemplate {Owner = this},
                                  GeneralToolbarTemplate = new GeneralToolbarTemplate {Owner = this},
                                  SelectedItemToolbarTemplate = new SelectedItemToolbarTemplate {Owner = this},
                                  SearchErrorDomainEvent = DomainEvents.SearchError,
                                  FindItemsDelegate = FindItems,
                                  LabelClass = LabelStyle,
                                  ButtonClass = ButtonStyle
                              };

            // ValidatingCriteria can cancel the search with a message; ValidatedCriteria then
            // copies the accepted criteria into ControlState.
            m_searchPanel.ValidatingCriteria += m_searchPanel_ValidatingCriteria;
            m_searchPanel.ValidatedCriteria += m_searchPanel_ValidatedCriteria;

            Controls.Add(m_searchPanel);

            var grid = m_searchPanel.ResultGrid;
            // The grid's selected values are this key, which Edit, Show and Remove read as the
            // account id; RemoveClick converts it with Convert.ToInt32.
            grid.DataKeyField = "Id";

            var gridColumnLogin = new GridControlColumn
                                      {
                                          Sortable = true,
                                          Width = Unit.Pixel(200),
                                          DataField = "Name",
                                          HeaderText = PolishResources.Login,
                                      };

            grid.Columns.Add(gridColumnLogin);
            // With no stored sort field, results are sorted by the login column's data field,
            // "Name".
            grid.DefaultSortColumn = gridColumnLogin.DataField;

            var gridColumnsSystemName = new GridControlColumn
                                            {
                                                Sortable = true,
                                                Width = Unit.Pixel(250),
                                                DataField = "SystemName",
                                                HeaderText = PolishResources.SystemName,
                                            };
            grid.Columns.Add(gridColumnsSystemName);

            // The contact name column is the only one not marked sortable.
            var gridColumnsContactName = new GridControlColumn
                                      {
                                          Width = Unit.Pixel(380),
                                          Sortable = false,
                                          DataField = "ContactFullName",
                                          HeaderText = PolishResources.ContactPersonName,
                                      };
            grid.Columns.Add(gridColumnsContactName);
        }

        /// <summary>
        /// Runs on every render: the Show button is hidden even though the toolbar template creates
        /// it and wires its click. Both lines need the SelectedItemToolbarTemplate to have been
        /// instantiated, because m_ShowButton, m_confirm and m_RemoveButton are only assigned
        /// there.
        /// </summary>
        protected override void OnPreRender(EventArgs a_e)
        {
            base.OnPreRender(a_e);
            m_ShowButton.Visible = false;
            SetConfirmBinding();
        }

        /// <summary>
        /// Pushes the saved state back into the controls; the text boxes must already exist, so the
        /// criteria template has to have been instantiated before this runs.
        /// </summary>
        protected override void LoadState()
        {
            base.LoadState();

            m_AccLoginNameTB.Text = ControlState.LoginName;
            m_AccSystemNameTB.Text = ControlState.SystemName;
            m_AccContactFirstNameTB.Text = ControlState.ContactFirstName;
            m_AccContactSurnameTB.Text = ControlState.ContactSurname;

            m_searchPanel.ResultPanelVisible = ControlState.ResultPanelVisible;

            var grid = m_searchPanel.ResultGrid;
            // A null IsSortingAscending keeps whatever order the grid already has; true becomes
            // "asc" and false becomes "desc".
            grid.SortOrder = ControlState.IsSortingAscending.HasValue
                                 ? (ControlState.IsSortingAscending.Value ? "asc" : "desc")
                                 : grid.SortOrder;
            grid.SortName = ControlState.SortByField;

            // An empty or null stored selection leaves the grid selection untouched.
            if (!string.IsNullOrEmpty(ControlState.GridSelectedItem))
                grid.SetSelectedValue(ControlState.GridSelectedItem);

            // Only positive values are applied. For example, a null or 0 RecordPerPage keeps the
            // grid's own page size, and the same holds for the current page.
            if (ControlState.RecordPerPage.HasValue && ControlState.RecordPerPage.Value > 0)
                grid.RecordPerPage = ControlState.RecordPerPage;

            if (ControlState.CurrentPageList.HasValue && ControlState.CurrentPageList.Value > 0)
                grid.CurrentPage = ControlState.CurrentPageList;
        }

        /// <summary>
        /// Mirrors LoadState field by field, so a value added to one method needs a matching line
        /// in the other.
        /// </summary>
        protected override void SaveState()
        {
            base.SaveState();
            ControlState.LoginName = m_AccLoginNameTB.Text;
            ControlState.SystemName = m_AccSystemNameTB.Text;
            ControlState.ContactFirstName = m_AccContactFirstNameTB.Text;
            ControlState.ContactSurname = m_AccContactSurnameTB.Text;

            ControlState.ResultPanelVisible = m_searchPanel.ResultPanelVisible;

            var grid = m_searchPanel.ResultGrid;
            ControlState.SortByField = grid.SortName;
            // A null sort order is stored as null. "asc" in any letter case is stored as true, and
            // any other string, such as "desc", is stored as false.
            ControlState.IsSortingAscending = grid.SortOrder == null? (bool?) null:  grid.SortOrder.Equals("asc", StringComparison.OrdinalIgnoreCase) 
                ? true : false;

            ControlState.RecordPerPage = grid.RecordPerPage;

            // Only the first selected value is kept; with no selection the stored item becomes
            // null.
            ControlState.GridSelectedItem = grid.SelectedValues.Count > 0? grid.SelectedValues[0]: null;
            ControlState.CurrentPageList = grid.CurrentPage;            
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Builds a two-row table that pairs a label cell with a text box cell, two pairs per row,
        /// and assigns the four criteria text boxes on Owner.
        /// </summary>
        private class CriteriaBoxTemplate : ITemplate
        {
            public SystemAccountSearch Owner;

            public void InstantiateIn(Control a_container)
            {
                var table = new Table {Width = new Unit(100, UnitType.Percentage)};
                table.Style[HtmlTextWriterStyle.TextAlign] = "left";
                table.Width = new Unit(100, UnitType.Percentage);
                table.CellSpacing = 2;
                table.CellPadding = 2;

                var row = new TableRow();
                var cell = new TableCell {CssClass = Owner.LabelStyle};
                cell.Width = new Unit(15, UnitType.Percentage);
                var label = new Label();
                label.Width = new Unit(100, UnitType.Percentage);
                label.Text = PolishResources.SystemName + ":";
                cell.Controls.Add(label);
                row.Cells.Add(cell);
                
                Owner.m_AccSystemNameTB = new TextBoxControlExt();
                Owner.m_AccSystemNameTB.ID = "m_AccSystemNameTB";
                Owner.m_AccSystemNameTB.Width = new Unit(98, UnitType.Percentage);
                // The system name and login boxes accept up to 30 characters.
                Owner.m_AccSystemNameTB.MaxLength = 30;
                cell = new TableCell {CssClass = Owner.TextStyle};
                cell.Controls.Add(Owner.m_AccSystemNameTB);
                row.Cells.Add(cell);

                cell = new TableCell {CssClass = Owner.LabelStyle};
                label = new Label();
                label.Width = new Unit(100, UnitType.Percentage);
                label.Text = PolishResources.AccountLoginName + ":";
                cell.Controls.Add(label);
                row.Cells.Add(cell);
                Owner.m_AccLoginNameTB = new TextBoxControlExt();
                Owner.m_AccLoginNameTB.ID = "m_AccLoginNameTB";
                Owner.m_AccLoginNameTB.Width = new Unit(98, UnitType.Percentage);
                Owner.m_AccLoginNameTB.MaxLength = 30;
                cell = new TableCell { CssClass = Owner.TextStyle };
                cell.Controls.Add(Owner.m_AccLoginNameTB);
                row.Cells.Add(cell);
                table.Rows.Add(row);

                row = new TableRow();
                cell = new TableCell {CssClass = Owner.LabelStyle};
                label = new Label();
                label.Width = new Unit(100, UnitType.Percentage);
                label.Text = PolishResources.NameContactPerson + ":";
                cell.Controls.Add(label);
                row.Cells.Add(cell);
                Owner.m_AccContactFirstNameTB = new TextBoxControlExt();
                Owner.m_AccContactFirstNameTB.ID = "m_AccContactFirstNameTB";
                Owner.m_AccContactFirstNameTB.Width = new Unit(98, UnitType.Percentage);
                // The contact first name box accepts up to 20 characters, while the surname box
                // below accepts 30.
                Owner.m_AccContactFirstNameTB.MaxLength = 20;
                cell = new TableCell { CssClass = Owner.TextStyle };
                cell.Controls.Add(Owner.m_AccContactFirstNameTB);
                row.Cells.Add(cell);

                cell = new TableCell {CssClass = Owner.LabelStyle};
                cell.Width = new Unit(15, UnitType.Percentage);
                label = new Label();
                label.Width = new Unit(100, UnitType.Percentage);
                label.Text = PolishResources.SurnameContactPerson + ":";
                cell.Controls.Add(label);
                row.Cells.Add(cell);

                Owner.m_AccContactSurnameTB = new TextBoxControlExt();
                Owner.m_AccContactSurnameTB.ID = "m_AccContactSurnameTB";
                Owner.m_AccContactSurnameTB.Width = new Unit(98, UnitType.Percentage);
                Owner.m_AccContactSurnameTB.MaxLength = 30;
                cell = new TableCell { CssClass = Owner.TextStyle };
                cell.Width = new Unit(35, UnitType.Percentage);
                cell.Controls.Add(Owner.m_AccContactSurnameTB);
                row.Cells.Add(cell);

                table.Rows.Add(row);
                a_container.Controls.Add(table);
            }
        }

        private class GeneralToolbarTemplate : ITemplate
        {
            public SystemAccountSearch Owner;

            public void InstantiateIn(Control a_container)
            {
                // This button uses the fixed "CSS_Button" class rather than Owner.ButtonStyle, so
                // changing ButtonStyle does not restyle it.
                Owner.m_NewButton = new Button();
                Owner.m_NewButton.ID = "m_NewButton";
                Owner.m_NewButton.TabIndex = 1;
                Owner.m_NewButton.Text = PolishResources.New;
                Owner.m_NewButton.CssClass = "CSS_Button";
                Owner.m_NewButton.Click += Owner.NewButtonClick;
                a_container.Controls.Add(Owner.m_NewButton);
            }
        }

        private class SelectedItemToolbarTemplate : ITemplate
        {
            public SystemAccountSearch Owner;

            public void InstantiateIn(Control a_container)
            {
                Owner.m_RemoveButton = new Button();
                Owner.m_RemoveButton.ID = "m_RemoveButton";
                Owner.m_RemoveButton.Text = PolishResources.Remove;
                Owner.m_RemoveButton.Visible = true;
                Owner.m_RemoveButton.CssClass = Owner.ButtonStyle;
                Owner.m_RemoveButton.Click += Owner.RemoveClick;
                a_container.Controls.Add(Owner.m_RemoveButton);
                
                Owner.m_EditButton = new Button();
                Owner.m_EditButton.ID = "m_EditButton";
                Owner.m_EditButton.Text = PolishResources.Edit;
                Owner.m_EditButton.Visible = true;
                Owner.m_EditButton.CssClass = Owner.ButtonStyle;
                Owner.m_EditButton.Click += Owner.EditButtonClick;
                a_container.Controls.Add(Owner.m_EditButton);

                // The confirmation dialog posts back on OK. Its ElementID is not set here;
                // SetConfirmBinding and RemoveClick point it at the Remove button's client id.
                Owner.m_confirm = new DialogBoxControl();                
                Owner.m_confirm.UsePostBack = true;
                Owner.m_confirm.ID = "m_confirm";
                Owner.m_confirm.Visible = true;
                Owner.m_confirm.OKText = PolishResources.Yes;
                Owner.m_confirm.CancelText = PolishResources.Cancel;
                Owner.m_confirm.Title = PolishResources.Confirm;
                Owner.m_confirm.Text  = PolishResources.DeleteAccountConfirm;
                Owner.m_confirm.Type = eDialogType.Confirm;
                Owner.m_confirm.BoxHeight = 120;
                Owner.m_confirm.Draggable = false;
                Owner.m_confirm.Resizable = false;

                a_container.Controls.Add(Owner.m_confirm);

                Owner.m_ShowButton = new Button();
                Owner.m_ShowButton.ID = "m_ShowButton";
                Owner.m_ShowButton.Text = PolishResources.Show;
                Owner.m_ShowButton.Visible = true;
                Owner.m_ShowButton.CssClass = Owner.ButtonStyle;
                Owner.m_ShowButton.Click += Owner.ShowButtonClick;
                a_container.Controls.Add(Owner.m_ShowButton);
            }
        }

        /// <summary>
        /// Binds the confirmation dialog to the Remove button's rendered client id; it is called
        /// from OnPreRender so the binding is set for each render.
        /// </summary>
        private void SetConfirmBinding()
        {
            m_confirm.ElementID = m_RemoveButton.ClientID;
        }

        /// <summary>
        /// Does nothing when no row is selected. Otherwise it opens the selected account with
        /// Editable set to "true".
        /// </summary>
        private void EditButtonClick(object a_sender, EventArgs a_e)
        {
            if (m_searchPanel.IsRowSelected() == false)
                return;

            var args = new QueryArgNavigation();
            args.Key = "SystemAccountEdit";
            args.CommandName = "SystemAccountEdit";
            args.Params.Add("Id", m_searchPanel.ResultGrid.SelectedValues[0]);
            args.Params.Add("Editable", "true");
            MoveNext(args);
        }

        private void NewButtonClick(object a_sender, EventArgs a_e)
        {
            QueryArgNavigation args = new QueryArgNavigation();
            args.Key = "SystemAccountEdit";
            args.CommandName = "SystemAccountEdit";
            // A new account goes to the same target as Edit, with Id "-1" instead of a selected
            // key.
            args.Params.Add("Id", "-1");
            args.Params.Add("Editable", "true");
            MoveNext(args);
        }

        /// <summary>
        /// Does nothing without a selected row. The error and success handlers are registered only
        /// for the scope of the using blocks, around the single service call, so the messages are
        /// added only for this removal. The selection is cleared afterwards because the removed id
        /// no longer refers to a listed account.
        /// </summary>
        private void RemoveClick(object sender, EventArgs e)
        {            
            if (m_searchPanel.IsRowSelected() == false)
                return;
            m_confirm.ElementID = m_RemoveButton.ClientID;
            using (DomainEvents.RemoveAccountError.Register(RemoveError))
            using (DomainEvents.RemoveAccountSuccess.Register(RemoveSuccess))
            {
                AccService.RmoveSystemAccount(Convert.ToInt32(m_searchPanel.ResultGrid.SelectedValues[0]));
                m_searchPanel.ResultGrid.SelectedValues.Clear();
            }
        }

        /// <summary>
        /// Adds the localized removal-error message; assigned in the constructor and registered
        /// only inside RemoveClick.
        /// </summary>
        private readonly Action RemoveError;

        /// <summary>
        /// Adds the localized removal-success message, registered alongside RemoveError.
        /// </summary>
        private readonly Action RemoveSuccess;

        /// <summary>
        /// Same navigation as Edit, but with Editable set to "false".
        /// </summary>
        private void ShowButtonClick(object a_sender, EventArgs a_e)
        {
            if (m_searchPanel.IsRowSelected() == false)
                return;

            var args = new QueryArgNavigation();
            args.Key = "SystemAccountEdit";
            args.CommandName = "SystemAccountEdit";
            args.Params.Add("Id", m_searchPanel.ResultGrid.SelectedValues[0]);
            args.Params.Add("Editable", "false");
            MoveNext(args);
        }

        /// <summary>
        /// Search delegate for the panel: the paging and sort arguments pass straight to the
        /// service, the criteria come from ControlState, and the service sets the total count for
        /// the pager through allItemCount.
        /// </summary>
        private DataTable FindItems(int? firstIndex, int? maxCount, string sortedProperty, bool? sortAscending, out int allItemCount)
        {
            var accounts = AccService.FindAccounts(ControlState.LoginName,
                                                               ControlState.SystemName,
                                                               ControlState.ContactFirstName,
                                                               ControlState.ContactSurname,
                                                               firstIndex,
                                                               maxCount,
                                                               sortedProperty,
                                                               sortAscending,
                                                               out allItemCount);
            var result = AccService.GetDataTablefromList(accounts);
            return result;
        }

        /// <summary>
        /// The checks short-circuit in the order login, system name, first name, surname. The first
        /// failing box sets Cancel and supplies the message. If all pass, the message is whatever
        /// the surname check returned.
        /// </summary>
        private void m_searchPanel_ValidatingCriteria(object sender, ValidatingCriteriaEventArgs e)
        {
            string message;
            e.Cancel = !m_AccLoginNameTB.Validate(out message)
                || !m_AccSystemNameTB.Validate(out message)
                || !m_AccContactFirstNameTB.Validate(out message)
                || !m_AccContactSurnameTB.Validate(out message);
            e.Message = message;
        }

        /// <summary>
        /// Saving here is what makes FindItems see the newly entered criteria, since FindItems
        /// reads ControlState rather than the text boxes.
        /// </summary>
        private void m_searchPanel_ValidatedCriteria(object sender, EventArgs e)
        {
            SaveState();
        }

        #endregion
    }

    #region STATE ITEM

    /// <summary>
    /// Holds the persisted search state. In the nullable paging and sort fields, null means "keep
    /// the grid's own value" when LoadState restores them.
    /// </summary>
    public class SystemAccountStateItem : RentaRel.Framework.Web.Core.Navigation.QueryNavigator.IPersistedState
    {
        public int? RecordPerPage { get; set; }
        public int? CurrentPageList { get; set; }
        public string GridSelectedItem { get; set; }
        public int Id { get; set; }
        public string LoginName { get; set; }
        public string SystemName { get; set; }
        public string ContactFirstName { get; set; }
        public string ContactSurname { get; set; }
        public bool ResultPanelVisible { get; set; }
        public bool Editable { get; set; }
        public string SortByField { get; set; }
        public bool? IsSortingAscending { get; set; }
    }

    #endregion
}
