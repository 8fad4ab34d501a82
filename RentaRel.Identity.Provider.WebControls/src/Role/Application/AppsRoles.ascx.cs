/*
 * Shows, for the application whose id is in AppId, two paged grids: roles active in that
 * application above, roles not active in it below. The include button activates the role selected
 * in the lower grid and the exclude button deactivates the role selected in the upper grid,
 * reporting outcomes through domain events turned into page messages. AppId and Editable come from
 * navigation parameters on the first request only and live in ViewState afterwards, so InitControl
 * must run before the grids refresh on that request. Each grid pulls its rows through a RefreshExt
 * handler that asks the role services for one page and rewrites the Type and IsActive values as
 * display text. Button visibility follows Editable at pre-render, and claim-based rules are
 * registered for the back button, the include button and the lower grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Role.ServiceLayer;
using Role.ServiceLayer.Interfaces;
using RentaRel.Framework;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.Role.Resources;
using Vip.DomainModel;
using Vip.DomainModel.Events;
using Vip.DomainModel.Role;

namespace RentaRel.Identity.Provider.WebControls.Role.Application
{
    public partial class AppsRoles : ClaimDrivenControl, IControlState<AppStateItem>
    {
        /// <summary>
        /// Backing field for ControlState; stays null until the getter first runs.
        /// </summary>
        private AppStateItem m_ControlState;

        /// <summary>
        /// Child controls are created here and not in CreateChildControls because several designer
        /// fields are readonly and can only be assigned in a constructor, and because OnInit
        /// attaches handlers to them, possibly before CreateChildControls runs.
        /// </summary>
        public AppsRoles()
        {
            m_IncludeRoleButton = new Button();
            m_IncludedRolesGrid = new GridControlExt();
            m_ExcludeRoleButton = new Button();
            m_ExcludedRolesGrid = new GridControlExt();
            m_back = new Button();
            // Defaults for the style properties; CreateChildControls reads LabelTitleStyle and
            // ButtonStyle, so a new value must be set before the child controls are built to have
            // any effect.
            LabelStyle = "CSS_Label";
            LabelTitleStyle = "CSS_LabelTitle";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";
        }

        /// <summary>
        /// Kept in ViewState because InitControl sets it only on the first request, while postbacks
        /// still need it for grid refreshes and button actions; reads -1 when never set.
        /// </summary>
        public int AppId
        {
            get { return this.ViewState["AppId"] != null ? (int) this.ViewState["AppId"] : (-1); }
            set { this.ViewState["AppId"] = value; }
        }

        /// <summary>
        /// Reads false when never set; SetEnableProperty uses it to show or hide the include and
        /// exclude buttons.
        /// </summary>
        public bool Editable
        {
            get { return this.ViewState["Editable"] != null ? (bool)this.ViewState["Editable"] : false; }
            set {this.ViewState["Editable"] = value; }
        }

        /// <summary>
        /// Each access asks ObjectBuilder for an instance; nothing is cached in this control.
        /// </summary>
        public static IAppServices AppService { get { return ObjectBuilder.GetInstance<IAppServices>(); } }

        public static IRoleServices RoleServices { get { return ObjectBuilder.GetInstance<IRoleServices>(); } }

        #region IControlState<AppStateItem> Members

        public string ButtonStyle
        {
            get;
            set;
        }


        /// <summary>
        /// Creates an empty AppStateItem on first read, so the getter never returns null; assigning
        /// null makes the next read create a fresh one.
        /// </summary>
        public AppStateItem ControlState
        {
            get
            {
                if (m_ControlState == null)
                    m_ControlState = new AppStateItem();
                return m_ControlState;
            }
            set { m_ControlState = value; }
        }

        public string LabelStyle
        {
            get;
            set;
        }

        public string LabelTitleStyle
        {
            get;
            set;
        }

        public string TextBoxStyle
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Builds a single-column table of four rows: title and active-roles grid, the
        /// include/exclude buttons, title and not-active-roles grid, and a right-aligned back
        /// button.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            Table table = new Table
                              {
                                  Width = new Unit(100, UnitType.Percentage)
                              };
            table.Style[HtmlTextWriterStyle.TextAlign] =
                    "left";
            table.Width=new Unit(100, UnitType.Percentage);
            table.CellSpacing = 2;
            table.CellPadding = 2;

            TableRow tableRow;
            TableCell tableCell;

            tableRow = new TableRow();
            tableCell = new TableCell
                            {Width = new Unit(100, UnitType.Percentage)};
            //Included Roles
            m_IncludedRolesGrid.ID = "m_IncludedRolesGrid";
            m_IncludedRolesGrid.Visible = true;
            m_IncludedRolesGrid.Enabled = true;
            m_IncludedRolesGrid.Resizable = false;
            // Page size can be switched between 5 and 10 rows, starting at 5.
            m_IncludedRolesGrid.RecordPerPageOptions = "5, 10";
            m_IncludedRolesGrid.Multiselect = false;
            m_IncludedRolesGrid.RecordPerPage = 5;
            m_IncludedRolesGrid.Height = new Unit(107);
            // The click handlers convert SelectedValues[0] to an int role id, which relies on the
            // grid keying rows by the Id field.
            m_IncludedRolesGrid.DataKeyField = "Id";
            m_IncludedRolesGrid.Width = new Unit(100, UnitType.Percentage);
            m_IncludedRolesGrid.ShowToggleBtn = false;
            string column = "Name";
            // Initial sort is by role name.
            m_IncludedRolesGrid.DefaultSortColumn = column;
            GridControlColumn gridControlColumn = new GridControlColumn
                                                      {
                                                          Sortable=true,
                                                          Width = 430,
                                                          DataField = column,
                                                          HeaderText = PolishResources.RoleName
                                                      };
            m_IncludedRolesGrid.Columns.Add(gridControlColumn);
            gridControlColumn = new GridControlColumn
                                    {
                                        Width = 150,
                                        Sortable = true,
                                        DataField = "Symbol",
                                        HeaderText = PolishResources.Symbol
                                    };
            m_IncludedRolesGrid.Columns.Add(gridControlColumn);
            // IsActiveText is not returned by the service; the refresh handler adds it, and a sort
            // request on it is mapped back to IsActive.
            gridControlColumn = new GridControlColumn
                                    {
                                        Width = 100,
                                        Sortable=true,
                                        DataField = "IsActiveText",
                                        HeaderText = PolishResources.IsActive
                                    };
            m_IncludedRolesGrid.Columns.Add(gridControlColumn);
            // The refresh handler replaces the raw Type code with Group or Role text before
            // binding.
            gridControlColumn = new GridControlColumn
                                    {
                                        Width = 100,
                                        Sortable=true,
                                        DataField = "Type",
                                        HeaderText = PolishResources.Type
                                    };
            m_IncludedRolesGrid.Columns.Add(gridControlColumn);
            Label includedRolesLabel = new Label
                                           {
                                               Width = new Unit(100, UnitType.Percentage),
                                               CssClass = LabelTitleStyle,
                                               Text = PolishResources.RoleToApp
                                           };
            tableCell.Controls.Add(includedRolesLabel);
            tableCell.Controls.Add(m_IncludedRolesGrid);
            tableRow.Cells.Add(tableCell);

            table.Rows.Add(tableRow);
            
            tableRow = new TableRow();
            // One centered cell holds both buttons between the grids: include acts on the lower
            // grid's selection, exclude on the upper grid's.
            tableCell = new TableCell
                            {
                                Width = new Unit(100, UnitType.Percentage),
                                ColumnSpan = 2,
                                HorizontalAlign = HorizontalAlign.Center
                            };
            m_IncludeRoleButton.ID = "m_IncludeRoleButton";
            m_IncludeRoleButton.Text = PolishResources.IncludeRoleInApp;
            m_IncludeRoleButton.Visible = true;
            m_IncludeRoleButton.CssClass = "CSS_ButtonWide";
            m_ExcludeRoleButton.ID = "m_ExcludeRoleButton";
            m_ExcludeRoleButton.Text = PolishResources.ExcludeRoleFromApp;
            m_ExcludeRoleButton.Visible = true;
            m_ExcludeRoleButton.CssClass = "CSS_ButtonWide";
            tableCell.Controls.Add(m_IncludeRoleButton);
            tableCell.Controls.Add(m_ExcludeRoleButton);
            tableRow.Cells.Add(tableCell);

            table.Rows.Add(tableRow);

            tableRow = new TableRow();
            tableCell = new TableCell
                            {Width = new Unit(100, UnitType.Percentage)};
            //Excluded Roles
            m_ExcludedRolesGrid.ID = "m_ExcludedRolesGrid";
            m_ExcludedRolesGrid.Visible = true;
            m_ExcludedRolesGrid.Enabled = true;
            m_ExcludedRolesGrid.Resizable = false;
            m_ExcludedRolesGrid.RecordPerPageOptions = "5, 10";
            m_ExcludedRolesGrid.Multiselect = false;
            m_ExcludedRolesGrid.RecordPerPage = 5;
            m_ExcludedRolesGrid.DataKeyField = "Id";
            m_ExcludedRolesGrid.Height = new Unit(107);
            m_ExcludedRolesGrid.Width = new Unit(100, UnitType.Percentage);
            m_ExcludedRolesGrid.ShowToggleBtn = false;
            string field = "Name";
            m_ExcludedRolesGrid.DefaultSortColumn = field;
            gridControlColumn = new GridControlColumn
                                    {Sortable = true, Width = 430, DataField = field, HeaderText = PolishResources.RoleName};
            m_ExcludedRolesGrid.Columns.Add(gridControlColumn);
            gridControlColumn = new GridControlColumn
                                    {Width = 150, Sortable = true, DataField = "Symbol", HeaderText = PolishResources.Symbol};
            m_ExcludedRolesGrid.Columns.Add(gridControlColumn);
            gridControlColumn = new GridControlColumn
                                    {
                                        Width = 100,
                                        Sortable = true,
                                        DataField = "IsActiveText",
                                        HeaderText = PolishResources.IsActive
                                    };
            m_ExcludedRolesGrid.Columns.Add(gridControlColumn);
            gridControlColumn = new GridControlColumn
                                    {Width = 100, Sortable = true, DataField = "Type", HeaderText = PolishResources.Type};
            m_ExcludedRolesGrid.Columns.Add(gridControlColumn);

            Label excludedRolesLabel = new Label
                                           {
                                               Width = new Unit(100, UnitType.Percentage),
                                               CssClass = LabelTitleStyle,
                                               Text = PolishResources.RoleInSystem
                                           };
            tableCell.Controls.Add(excludedRolesLabel);
            tableCell.Controls.Add(m_ExcludedRolesGrid);
            tableRow.Cells.Add(tableCell);

            table.Rows.Add(tableRow);

            tableRow = new TableRow();
            tableCell = new TableCell
                            {Width = new Unit(100, UnitType.Percentage), ColumnSpan = 2};
            tableCell.Style[HtmlTextWriterStyle.TextAlign] =
                    "right";
            m_back.Text = PolishResources.Back;
            // The back button gets its click handler here, while the other buttons and grids are
            // wired in OnInit.
            m_back.Click += m_back_Click;
            m_back.CssClass = ButtonStyle;
            tableCell.Controls.Add(m_back);
            tableRow.Cells.Add(tableCell);

            table.Rows.Add(tableRow);

            Controls.Add(table);
        }

        /// <summary>
        /// Subscribes each grid's refresh and each button's click, then registers visibility rules
        /// keyed by ClientID that depend on the VIP_APP_LCL_EDT claim restricted to an application.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            m_IncludedRolesGrid.RefreshExt += IncludedRolesGridRefresh;
            m_IncludeRoleButton.Click += IncludeRoleInAppClick;

            m_ExcludedRolesGrid.RefreshExt += ExcludedRolesGridRefresh;
            m_ExcludeRoleButton.Click += ExcludeRoleInAppClick;

            ClaimDrivenModifier.AddControlToModify(m_back.ClientID, "Visible", new ClaimsDrivenModifierExpression("VIP_APP_LCL_EDT", ExpressionType.ClaimAppRestriction));
            ClaimDrivenModifier.AddControlToModify(m_IncludeRoleButton.ClientID, "Visible",
                new ClaimsDrivenModifierExpression("VIP_APP_LCL_EDT", ExpressionType.ClaimAppRestriction));
            ClaimDrivenModifier.AddControlToModify(m_ExcludedRolesGrid.ClientID, "Visible",
                new ClaimsDrivenModifierExpression("VIP_APP_LCL_EDT", ExpressionType.ClaimAppRestriction));
        }

        /// <summary>
        /// Runs on every request just before rendering, so the buttons follow the current Editable
        /// value and not the Visible = true set in CreateChildControls.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
           SetEnableProperty();
        }

        /// <summary>
        /// Only the first request reads parameters; postbacks keep the ViewState values. A missing
        /// or unparsable Id such as "abc" gives AppId -1, and a missing Editable gives false
        /// because TryParse outputs false on failure.
        /// </summary>
        public override void InitControl(QueryArgNavigation navigationArg)
        {
            base.InitControl(navigationArg);
            if (Page.IsPostBack)
                return;
            int id;
            bool isEdit;
            bool.TryParse(navigationArg.Params["Editable"], out isEdit);
            if (!Int32.TryParse(navigationArg.Params["Id"], out id))
                id = -1;
            AppId = id;
            Editable = isEdit;
        }

        #region Private methods

        /// <summary>
        /// Returns false and adds an error message when the grid has no selection, so the calling
        /// handler stops before touching the service.
        /// </summary>
        private bool IsRowSelected(IGrid grid)
        {
            var res = true;
            if (grid.SelectedValues.Count <= 0)
            {
                res = false;
                AddMessage(PolishResources.RowNotSelected, VALIDATOR_TYPE.Error);
            }
            return res;
        }

        /// <summary>
        /// Activates in application AppId the role selected in the not-active grid, then clears
        /// that selection.
        /// </summary>
        private void IncludeRoleInAppClick(object sender, EventArgs e)
        {
            if (!IsRowSelected(m_ExcludedRolesGrid))
                return;

            // The using blocks keep the error and success handlers registered only for the service
            // call, so the message shown depends on which event the service raises and the
            // handlers do not outlive this click.
            using (DomainEvents.Error.Register(() => AddMessage(PolishResources.IncludingRoleInAppErr, VALIDATOR_TYPE.Warning)))
            using (DomainEvents.ActionSuccess.Register(() => AddMessage(PolishResources.IncludingRoleInAppSuccess, VALIDATOR_TYPE.Ok)))
            {
                RoleServices.ActivateInApplication(
                    Convert.ToInt32(m_ExcludedRolesGrid.SelectedValues[0]), AppId);
                m_ExcludedRolesGrid.SelectedValues.Clear();
            }
        }

        /// <summary>
        /// Deactivates in application AppId the role selected in the active grid, then clears that
        /// selection.
        /// </summary>
        private void ExcludeRoleInAppClick(object sender, EventArgs e)
        {
            if (!IsRowSelected(m_IncludedRolesGrid))
                return;
            // Deactivation has its own success and error events, registered only for the service
            // call, the same way as in the include handler.
            using (DomainEvents.DeactivationSuccess.Register(() => AddMessage(PolishResources.DeactivatingRoleInApplicationSuccess, VALIDATOR_TYPE.Ok)))
            using (DomainEvents.DeactivationError.Register(() => AddMessage(PolishResources.DeactivatingRoleInApplicationError, VALIDATOR_TYPE.Warning)))
            {
                RoleServices.DeactivateInApplication(
                    Convert.ToInt32(m_IncludedRolesGrid.SelectedValues[0]), AppId);
                m_IncludedRolesGrid.SelectedValues.Clear();
            }
        }

        /// <summary>
        /// Supplies one page of roles not active in the application; allItemCount and dataSource
        /// start at 0 and null, so an early return shows an empty grid.
        /// </summary>
        private void ExcludedRolesGridRefresh(out int allItemCount, out DataTable dataSource, int pageSize, int rowPosition,
            string sortBy, string sortOrder, IDictionary<string, string> prms)
        {
            allItemCount = 0;
            dataSource = null;
            // IsActiveText exists only in the converted table, so sorting is requested on the
            // source field.
            if (sortBy == "IsActiveText")
                sortBy = "IsActive";
            using (DomainEvents.SearchError.Register(() => AddMessage(PolishResources.ErrorOccuredMsg, VALIDATOR_TYPE.Warning)))
            {
                // rowPosition is used as a 1-based page number: page 3 with pageSize 5 skips 10
                // rows. Only the exact string "ASC" sorts ascending; any other value sorts
                // descending. Arguments come in the order skip, sortBy, ascending, pageSize, which
                // differs from the active-roles call.
                var result = RoleServices.GetUnactivedInApplication(AppId, (rowPosition - 1)*pageSize, sortBy, sortOrder.Equals("ASC"), pageSize, out allItemCount);
                var roles = DataTableConverter.DataTableConverter.ConvertToDataTable<RoleDT>(result);
                // If conversion yields null, nothing is bound and allItemCount keeps the value the
                // service returned.
                if (roles == null)
                    return;
                foreach (DataRow row in roles.Rows)
                {
                    // The Type column holds a character code; rows matching the character for
                    // ROLE_TYPE.GROUP show Group text and every other row shows Role text.
                    row["Type"] = row["Type"].ToString() == Convert.ToChar(ROLE_TYPE.GROUP).ToString() ? PolishResources.Group : PolishResources.Role;
                }
                // Adds the Yes/No column that the IsActiveText grid column binds to.
                AddTextColumnTranslatingBoolColumnValues(roles, "IsActive", "IsActiveText");
                dataSource = roles;
            }
        }

        private void m_back_Click(object sender, EventArgs e)
        {
            // Navigates back with empty navigation arguments.
            MovePrev(new QueryArgNavigation());
        }

        /// <summary>
        /// Adds a text column holding Yes or No for each row's value in the bool column; does
        /// nothing when that column is absent. Values are parsed from their string form, so "True"
        /// gives Yes while DBNull (empty string) or "1" gives No. Adding a column that already
        /// exists throws, so this runs once per freshly converted table.
        /// </summary>
        private static void AddTextColumnTranslatingBoolColumnValues(DataTable a_dtApps, string a_boolColName, string a_textColName)
        {
            if (a_dtApps.Columns[a_boolColName] == null)
                return;
            a_dtApps.Columns.Add(a_textColName);
            foreach (DataRow row in a_dtApps.Rows)
            {
                Boolean isVisible;
                Boolean.TryParse(row[a_boolColName] != null ? row[a_boolColName].ToString() : "", out isVisible);
                row[a_textColName] = isVisible ? PolishResources.Yes : PolishResources.No;
            }
        }

        /// <summary>
        /// Supplies one page of roles active in the application, following the same steps as the
        /// not-active grid's handler.
        /// </summary>
        private void IncludedRolesGridRefresh(out int allItemCount, out DataTable dataSource, int pageSize, int rowPosition,
            string sortBy, string sortOrder, IDictionary<string, string> prms)
        {
            allItemCount = 0;
            dataSource = null;
            if (sortBy=="IsActiveText")
                sortBy = "IsActive";
            using (DomainEvents.SearchError.Register(() => AddMessage(PolishResources.ErrorOccuredMsg, VALIDATOR_TYPE.Warning)))
            {
                // Same offset rule as the other grid, but arguments come in the order skip,
                // pageSize, sortBy, ascending.
                var result = RoleServices.GetActivedInApplication(AppId, (rowPosition - 1) * pageSize, pageSize, sortBy, sortOrder.Equals("ASC"), out allItemCount);
                var roles = DataTableConverter.DataTableConverter.ConvertToDataTable<RoleDT>(result);
                if (roles == null)
                    return;
                foreach (DataRow row in roles.Rows)
                {
                    row["Type"] = row["Type"].ToString() == Convert.ToChar(ROLE_TYPE.GROUP).ToString() ? PolishResources.Group : PolishResources.Role;
                }
                AddTextColumnTranslatingBoolColumnValues(roles, "IsActive", "IsActiveText");
                dataSource = roles;
            }
        }

        /// <summary>
        /// Shows or hides both action buttons together from Editable; the back button and grids are
        /// not touched here.
        /// </summary>
        private void SetEnableProperty()
        {
            m_IncludeRoleButton.Visible = m_ExcludeRoleButton.Visible = Editable;
        }

        #endregion
    }
}
