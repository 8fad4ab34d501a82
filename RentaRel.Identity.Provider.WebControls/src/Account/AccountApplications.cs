/*
 * A web control that shows, for one account, the applications it is activated in and the ones it
 * is not, and lets the user activate or deactivate the account in one selected application.
 * Setting AccountId loads the account and rebuilds the info header above the grids. Each grid
 * pulls its page of data through a refresh callback wired in OnInit, which queries the application
 * service and adds a yes/no "PublishText" column. The add and remove buttons call the service for
 * the row selected in the matching grid, and Editable is applied in OnPreRender to show or hide
 * the buttons and enable or disable the grid panel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

using RentaRel.Framework;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Framework.Web.Utility;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.UserInfoExtensions;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.Account.Utils;
using ApplicationDT = Account.ServiceLayer.ApplicationDT;
using IApplicationServiceLayer = Account.ServiceLayer.IApplicationServiceLayer;
using IUserAccountServiceLayer = Account.ServiceLayer.IUserAccountServiceLayer;
using UserAccountDT = Account.ServiceLayer.UserAccountDT;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Framework.AuthorizationProviders;

namespace RentaRel.Identity.Provider.WebControls.Account {
    /// <summary>
    /// Child controls are created once in the constructor and kept in readonly fields, so event
    /// wiring in OnInit and layout in CreateChildControls both work on the same instances.
    /// </summary>
    public class AccountApplications:ClaimDrivenControl {
        private readonly Button m_AddToAppButton;
        private readonly Button m_DeleteFromAppButton;
        private readonly GridControlExt m_AssociatedAppsGrid;

        private readonly GridControlExt m_NotAssociatedAppsGrid;
        private readonly Panel m_GridPanel;
        /// <summary>
        /// Not readonly because RefreshControls swaps in a newly built header table each time the
        /// account changes.
        /// </summary>
        private Table m_infoHeaderTable;
        private int m_accId;

        public AccountApplications() {
            m_DeleteFromAppButton = new Button();
            m_AddToAppButton = new Button();
            m_AssociatedAppsGrid = new GridControlExt();
            m_NotAssociatedAppsGrid = new GridControlExt();
            m_infoHeaderTable = new Table();
            m_GridPanel = new Panel();
            LabelStyle = "CSS_Label";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";
        }

        /// <summary>
        /// Changing the value reloads the header. Assigning the same id again is ignored, so the
        /// account is not fetched a second time.
        /// </summary>
        public int AccountId {
            get {
                return m_accId;
            }
            set {
                if(m_accId == value) {
                    return;
                }
                m_accId = value;
                RefreshControls();
            }
        }

        public bool Editable {
            get;
            set;
        }

        /// <summary>
        /// Resolved through ObjectBuilder on every access rather than cached in a field.
        /// </summary>
        private static IApplicationServiceLayer AppService {
            get {
                return ObjectBuilder.GetInstance<IApplicationServiceLayer>();
            }
        }

        private static IUserAccountServiceLayer AccService {
            get {
                return ObjectBuilder.GetInstance<IUserAccountServiceLayer>();
            }
        }

        public string ButtonStyle {
            get;
            set;
        }

        public string LabelStyle {
            get;
            set;
        }

        public string TextBoxStyle {
            get;
            set;
        }

        /// <summary>
        /// Builds the layout inside a panel: a header table first, then the title and grid of
        /// associated applications, then a row with the add and remove buttons, then the title and
        /// grid of applications not yet associated. Adds m_infoHeaderTable as it is at this moment,
        /// so a header built by RefreshControls before this runs is the one that appears.
        /// </summary>
        protected override void CreateChildControls() {
            base.CreateChildControls();
            Controls.Add(m_infoHeaderTable);
            m_GridPanel.ID = "m_GridPanel";
            m_GridPanel.Width = Unit.Percentage(100);
            m_GridPanel.Style[HtmlTextWriterStyle.TextAlign] = "left";
            var table = new Table {
                Width = Unit.Percentage(100)
            };
            table.Style[HtmlTextWriterStyle.TextAlign] = "left";
            table.Width = Unit.Percentage(100);
            table.HorizontalAlign = HorizontalAlign.Center;
            table.CellSpacing = 2;
            table.CellPadding = 2;
            var row = new TableRow();
            var cell = new TableCell {
                Width = Unit.Percentage(100)
            };
            var label = new Label {
                CssClass = "CSS_LabelTitle",
                Width = Unit.Percentage(100),
                Text = Resources.PolishResources.ApplicationToUserList
            };
            cell.Controls.Add(label);
            row.Cells.Add(cell);
            table.Rows.Add(row);
            // Both grids show 5 rows per page by default, allow a single selection, and key rows
            // by the "Id" column. The buttons read that key from SelectedValues.
            m_AssociatedAppsGrid.ID = "m_Grid";
            m_AssociatedAppsGrid.Visible = true;
            m_AssociatedAppsGrid.Enabled = true;
            m_AssociatedAppsGrid.Resizable = false;
            m_AssociatedAppsGrid.RecordPerPageOptions = "5, 10, 15";
            m_AssociatedAppsGrid.Multiselect = false;
            m_AssociatedAppsGrid.Height = 107;
            m_AssociatedAppsGrid.RecordPerPage = 5;
            m_AssociatedAppsGrid.Width = Unit.Percentage(100);
            m_AssociatedAppsGrid.ShowToggleBtn = false;
            m_AssociatedAppsGrid.DataKeyField = "Id";
            var sortCol = "Name";
            m_AssociatedAppsGrid.DefaultSortColumn = sortCol;
            var col = new GridControlColumn {
                Sortable = true,
                Width = 710,
                DataField = sortCol,
                HeaderText = Resources.PolishResources.ApplicationName
            };
            m_AssociatedAppsGrid.Columns.Add(col);
            // The "PublishText" column does not come from the service. The refresh callbacks add
            // it to the DataTable.
            col = new GridControlColumn {
                Width = 100,
                Sortable = false,
                DataField = "PublishText",
                HeaderText = Resources.PolishResources.Published
            };
            m_AssociatedAppsGrid.Columns.Add(col);
            cell.Controls.Add(m_AssociatedAppsGrid);
            row.Cells.Add(cell);
            table.Rows.Add(row);
            row = new TableRow();
            cell = new TableCell {
                Width = Unit.Percentage(100),
                ColumnSpan = 2,
                HorizontalAlign = HorizontalAlign.Center
            };
            m_DeleteFromAppButton.ID = "m_Delete";
            m_DeleteFromAppButton.Text = Resources.PolishResources.RemAppFromAcc;
            m_DeleteFromAppButton.Visible = true;
            m_DeleteFromAppButton.CssClass = "CSS_ButtonWide";
            m_AddToAppButton.ID = "m_AddToAppButton";
            m_AddToAppButton.Text = Resources.PolishResources.AddApp2Acc;
            m_AddToAppButton.Visible = true;
            m_AddToAppButton.CssClass = "CSS_ButtonWide";
            cell.Controls.Add(m_AddToAppButton);
            cell.Controls.Add(m_DeleteFromAppButton);
            row.Cells.Add(cell);
            table.Rows.Add(row);
            //Stwórz grid aplikacji nie przypisanych do użytkownika
            row = new TableRow();
            cell = new TableCell {
                Width = Unit.Percentage(100)
            };
            var label2 = new Label {
                Width = Unit.Percentage(100),
                CssClass = "CSS_LabelTitle",
                Text = Resources.PolishResources.ApplicationSystem
            };
            cell.Controls.Add(label2);
            row.Cells.Add(cell);
            table.Rows.Add(row);
            m_NotAssociatedAppsGrid.ID = "m_NotAssociatedAppsGrid";
            m_NotAssociatedAppsGrid.Visible = true;
            m_NotAssociatedAppsGrid.Enabled = true;
            m_NotAssociatedAppsGrid.Resizable = false;
            m_NotAssociatedAppsGrid.RecordPerPageOptions = "5, 10, 15";
            m_NotAssociatedAppsGrid.Multiselect = false;
            m_NotAssociatedAppsGrid.Height = 107;
            m_NotAssociatedAppsGrid.RecordPerPage = 5;
            m_NotAssociatedAppsGrid.Width = Unit.Percentage(100);
            m_NotAssociatedAppsGrid.ShowToggleBtn = false;
            m_NotAssociatedAppsGrid.DataKeyField = "Id";
            m_NotAssociatedAppsGrid.DefaultSortColumn = sortCol;
            col = new GridControlColumn {
                Sortable = true,
                Width = 710,
                DataField = sortCol,
                HeaderText = Resources.PolishResources.ApplicationName
            };
            m_NotAssociatedAppsGrid.Columns.Add(col);
            col = new GridControlColumn {
                Width = 100,
                Sortable = false,
                DataField = "PublishText",
                HeaderText = Resources.PolishResources.Published
            };
            m_NotAssociatedAppsGrid.Columns.Add(col);
            cell.Controls.Add(m_NotAssociatedAppsGrid);
            row.Cells.Add(cell);
            table.Rows.Add(row);
            m_GridPanel.Controls.Add(table);
            Controls.Add(m_GridPanel);
        }

        /// <summary>
        /// Handlers are attached during OnInit so they are in place before postback events and grid
        /// refreshes run.
        /// </summary>
        protected override void OnInit(EventArgs a_e) {
            base.OnInit(a_e);
            m_AssociatedAppsGrid.RefreshExt += UsersAppGridRefresh;
            m_DeleteFromAppButton.Click += DeleteRelationClick;
            m_NotAssociatedAppsGrid.RefreshExt += OthersAppGridRefresh;
            m_AddToAppButton.Click += AddApplicationToAccount;
        }

        /// <summary>
        /// SetEnableProperty runs here, after the click handlers, so a value of Editable set at any
        /// earlier point in the request takes effect in the rendered output.
        /// </summary>
        protected override void OnPreRender(EventArgs a_e) {
            base.OnPreRender(a_e);
            ControlUtility.RegisterClientScript(this);
            ControlUtility.RegisterCss(this);
            SetEnableProperty();
        }

        /// <summary>
        /// Ids of zero or below, and ids for which the service returns no account, leave the
        /// current header unchanged.
        /// </summary>
        private void RefreshControls() {
            if(AccountId <= 0) {
                return;
            }
            UserAccountDT acc = AccService.GetAccountById(AccountId);
            if(acc == null) {
                return;
            }
            Table header = InfoHeaderBuilder.GetHeaderTableNew(
                new Dictionary<string, string> {
                    { Resources.PolishResources.FirstName + ":", acc.FirstName },
                    { Resources.PolishResources.Surname + ":", acc.Surname },
                    { Resources.PolishResources.AccountLoginName + ":", acc.Name },
                    { Resources.PolishResources.PrimaryId + ":", acc.PrimaryId }
                });
            // Before CreateChildControls the header is not yet in Controls. Only the field is
            // replaced and CreateChildControls adds it later. Afterwards the old header is swapped
            // out at the same index, so its place above the grid panel is kept.
            int index = ChildControlsCreated ? Controls.IndexOf(m_infoHeaderTable) : -1;
            if(index >= 0) {
                Controls.RemoveAt(index);
                Controls.AddAt(index, header);
            }
            m_infoHeaderTable = header;
        }

        /// <summary>
        /// Shows the RowNotSelected message when the grid has no selection, so a button click
        /// without a chosen row does nothing else.
        /// </summary>
        private bool IsRowSelected(IGrid a_grid) {
            var returnValue = true;
            if(a_grid.SelectedValues.Count <= 0) {
                returnValue = false;
                AddMessage(Resources.PolishResources.RowNotSelected, VALIDATOR_TYPE.VALID);
            }
            return returnValue;
        }

        /// <summary>
        /// Activates the account in the application selected in the not-associated grid. The
        /// selected key is converted to int with Convert.ToInt32.
        /// </summary>
        private void AddApplicationToAccount(object a_sender, EventArgs a_e) {
            if(!IsRowSelected(m_NotAssociatedAppsGrid)) {
                return;
            }
            // The nested using blocks keep both domain-event callbacks registered only for the
            // duration of the service call. Any success or error event raised inside it turns into
            // a message on this control, and the registrations are disposed afterwards.
            using(Vip.DomainModel.Events.DomainEvents.ActionSuccess.Register(() => AddMessage(Resources.PolishResources.ActivatingInApplicationSuccess,VALIDATOR_TYPE.INFO))) {
                using(Vip.DomainModel.Events.DomainEvents.ActivationError.Register(() => AddMessage(Resources.PolishResources.ActivatingInApplicationError,VALIDATOR_TYPE.INFO))) {
                    AppService.ActivateAccountInApplication(AccountId, Convert.ToInt32(m_NotAssociatedAppsGrid.SelectedValues[0]));
                    // Clearing the selection prevents a later click from acting on the same
                    // application again.
                    m_NotAssociatedAppsGrid.SelectedValues.Clear();
                }
            }
        }

        /// <summary>
        /// Mirror of AddApplicationToAccount for the associated grid. It deactivates the account in
        /// the selected application, using the deactivation success and error events for its
        /// messages.
        /// </summary>
        private void DeleteRelationClick(object a_sender, EventArgs a_e) {
            if(!IsRowSelected(m_AssociatedAppsGrid)) {
                return;
            }
            using(Vip.DomainModel.Events.DomainEvents.DeactivationSuccess.Register(() => AddMessage(Resources.PolishResources.DeactivatingInApplicationSuccess,VALIDATOR_TYPE.INFO))) {
                using(Vip.DomainModel.Events.DomainEvents.DeactivationError.Register(() => AddMessage(Resources.PolishResources.DeactivatingInApplicationError,VALIDATOR_TYPE.INFO))) {
                    AppService.DeactivateAccountInApplication(AccountId, Convert.ToInt32(m_AssociatedAppsGrid.SelectedValues[0]));
                    m_AssociatedAppsGrid.SelectedValues.Clear();
                }
            }
        }

        /// <summary>
        /// Grid refresh callback for applications the account is not activated in. Both out values
        /// are set to 0 and null before the query, so an exception or a null result leaves the grid
        /// with no data.
        /// </summary>
        private void OthersAppGridRefresh(out int a_nAllItemCount, out DataTable a_oDataSource, int a_nPageSize, int a_nRowPosition,
            string a_strSortBy,
            string a_strSortOrder,
            IDictionary<string, string> a_aParams) {
            // Recomputed on every refresh from the current user, so the filter always follows the
            // user making this request.
            ConstraintApplications = UserInfoExtensions.GetConstraintsApplications(AuthorizationProviderFactory.CurrentUser as UserInfo);
            a_nAllItemCount = 0;
            a_oDataSource = null;
            using(Vip.DomainModel.Events.DomainEvents.SearchError.Register(() => AddMessage(Resources.PolishResources.ErrorOccuredMsg,VALIDATOR_TYPE.INVALID))) {
                // The skip offset treats a_nRowPosition as a 1-based page number. For example,
                // page 3 with page size 5 gives an offset of (3 - 1) * 5 = 10. Only "asc" in any
                // letter case sorts ascending, and any other value sorts descending.
                // a_strSortOrder must not be null, since Equals is called on it.
                DataTable result = DataTableConverter.DataTableConverter.ConvertToDataTable(AppService.GetAppsNotActivatedForAccount(
                                                                            AccountId,
                                                                            ConstraintApplications,
                                                                            (a_nRowPosition - 1) * a_nPageSize,
                                                                            a_nPageSize,
                                                                            a_strSortBy,
                                                                            a_strSortOrder.Equals("asc", StringComparison.OrdinalIgnoreCase),
                                                                            out a_nAllItemCount),
                                                                            Array.Empty<string>());
                if(result == null) {
                    return;
                }
                // The text column is added only when the result has a "Published" column, so a
                // result without it is bound as is.
                if(result.Columns["Published"] != null) {
                    result.Columns.Add("PublishText");
                    foreach(DataRow row in result.Rows) {
                        // TryParse leaves parsed_value false for DBNull, empty or non-boolean
                        // text, so those rows show No. Only text that parses as true, such as
                        // "True", shows Yes.
                        Boolean.TryParse(row["Published"] != null ? row["Published"].ToString() : "", out bool parsed_value);
                        row["PublishText"] = parsed_value ? Resources.PolishResources.Yes : Resources.PolishResources.No;
                    }
                }
                a_oDataSource = result;
            }
        }

        /// <summary>
        /// Same flow as OthersAppGridRefresh, but it lists the applications the account is
        /// activated in, through GetApplicationsForUser.
        /// </summary>
        private void UsersAppGridRefresh(out int a_nAllItemCount, out DataTable a_oDataSource, int a_nPageSize, int a_nRowPosition,
            string a_strSortBy,
            string a_strSortOrder,
            IDictionary<string, string> a_aParams) {
            ConstraintApplications = UserInfoExtensions.GetConstraintsApplications(AuthorizationProviderFactory.CurrentUser as UserInfo);
            a_nAllItemCount = 0;
            a_oDataSource = null;
            using(Vip.DomainModel.Events.DomainEvents.SearchError.Register(() => AddMessage(Resources.PolishResources.ErrorOccuredMsg,VALIDATOR_TYPE.INVALID))) {
                DataTable result = DataTableConverter.DataTableConverter.ConvertToDataTable(AppService.GetApplicationsForUser(AccountId,
                                                                            ConstraintApplications,
                                                                            (a_nRowPosition - 1) * a_nPageSize,
                                                                            a_nPageSize,
                                                                            a_strSortBy,
                                                                            a_strSortOrder.Equals("asc", StringComparison.OrdinalIgnoreCase),
                                                                            out a_nAllItemCount),
                                                                            Array.Empty<string>());
                if(result == null) {
                    return;
                }
                if(result.Columns["Published"] != null) {
                    result.Columns.Add("PublishText");
                    foreach(DataRow row in result.Rows) {
                        Boolean.TryParse(row["Published"] != null ? row["Published"].ToString() : "", out bool parsed_value);
                        row["PublishText"] = parsed_value ? Resources.PolishResources.Yes : Resources.PolishResources.No;
                    }
                }
                a_oDataSource = result;
            }
        }

        /// <summary>
        /// One chained assignment drives all three settings. When Editable is false, both buttons
        /// are hidden and the panel holding the grids is disabled.
        /// </summary>
        private void SetEnableProperty() {
            m_DeleteFromAppButton.Visible = m_AddToAppButton.Visible = m_GridPanel.Enabled = Editable;
        }

        /// <summary>
        /// Adds the generic error message marked INVALID.
        /// </summary>
        private void HandleErrors() {
            AddMessage(Resources.PolishResources.ErrorOccuredMsg, VALIDATOR_TYPE.INVALID);
        }
    }
}
