/*
 * Shows two paged, multi-select grids for the role held in RoleId: the upper one lists roles
 * already placed in that group, and the lower one lists roles that are not in it, narrowed to the
 * current user's constraint applications. Each grid fills itself through its RefreshExt handler.
 * That handler asks IRoleServices for one page, converts it to a DataTable and rewrites the
 * IsActive and Type values as display text. The add and remove buttons are shown only when
 * Editable is true; each reads the ids picked in one grid and passes them with RoleId to the
 * service. Callbacks registered on DomainEvents for the span of each call turn success or failure
 * into messages. Handlers are attached in OnInit, and RoleId and Editable live in ViewState so
 * they survive postbacks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Vip.DomainModel;
using Vip.DomainModel.Events;
using Vip.DomainModel.Role;
using RentaRel.Framework;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.Role.Resources;
using Role.ServiceLayer;
using Role.ServiceLayer.Interfaces;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.UserInfoExtensions;
using RentaRel.Framework.Web.WebControls;

namespace RentaRel.Identity.Provider.WebControls.Role.Role
{
    public class GroupRole : MessageControl
    {
        #region Non-public Fields

        /// <summary>
        /// Posts the AddFailed resource text, formatted with the given string, as an error message.
        /// </summary>
        private Action<string> CyclicDependency;

        private readonly Button m_ExcludeRoleButton;
        private readonly GridControlExt m_IncludedRolesGrid;
        private readonly Button m_IncludeRoleButton;
        private readonly GridControlExt m_ExcludedRolesGrid;
        private int[] m_applications;

        #endregion

        #region Properties

        public string LabelStyle { get; set; }
        public string TextBoxStyle { get; set; }
        public string CheckBoxStyle { get; set; }
        public string ButtonStyle { get; set; }

        /// <summary>
        /// Kept in ViewState so it persists across postbacks. It reads -1 when never set, and the
        /// refresh and click handlers pass that value to the service unchanged.
        /// </summary>
        public int RoleId
        {
            get
            {
                if (ViewState["RoleId"] != null)
                    return (int)ViewState["RoleId"];
                else
                    return -1;
            }
            set
            {
                ViewState["RoleId"] = value;
            }
        }

        /// <summary>
        /// Reads false until set. OnPreRender reads it to show or hide both buttons.
        /// </summary>
        public bool Editable
        {
            get
            {
                return ViewState["Editable"] != null && ((bool)ViewState["Editable"]);
            }
            set
            {
                ViewState["Editable"] = value;
            }
        }

        /// <summary>
        /// Resolved through ObjectBuilder on every access rather than held in a field.
        /// </summary>
        public static IRoleServices RoleService
        {
            get { return ObjectBuilder.GetInstance<IRoleServices>(); }
        }

        /// <summary>
        /// Loaded on first read from the current user's constraint applications and then cached in
        /// m_applications for the life of this control instance. It stays null, and is looked up
        /// again on the next read, when the current user is not a UserInfo.
        /// </summary>
        protected int[] Applications
        {
            get
            {
					if (m_applications == null)
					{
						var user = (AuthorizationProviderFactory.CurrentUser as UserInfo);
						if (user != null)
							m_applications = user.GetConstraintsApplications ();
					}
					return m_applications;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The child controls are readonly fields created here, so OnInit can attach their handlers
        /// whenever CreateChildControls later runs.
        /// </summary>
        public GroupRole()
            : base()
        {
            m_IncludeRoleButton = new Button();
            m_IncludedRolesGrid = new GridControlExt();
            m_ExcludeRoleButton = new Button();
            m_ExcludedRolesGrid = new GridControlExt();

            LabelStyle = "CSS_Label";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";
            CyclicDependency = (a_strCommonHierarchies) => AddMessage(string.Format(PolishResources.AddFailed, a_strCommonHierarchies), VALIDATOR_TYPE.ErrorMessage);
        }

        #endregion

        #region Control Members

        /// <summary>
        /// Lays out a three-row table: the included grid under its title, then a centred row
        /// holding the add and remove buttons, then the excluded grid under its title. Both grids
        /// bind columns named IsActiveText and Type, which exist only after
        /// AddTextColumnTranslatingBoolColumnValues has run during refresh.
        /// </summary>
        protected override void CreateChildControls()
        {
            var table = new Table { Width = new Unit(100, UnitType.Percentage) };
            table.Style[HtmlTextWriterStyle.TextAlign] = "left";
            table.Width = new Unit(100, UnitType.Percentage);
            table.CellSpacing = 2;
            table.CellPadding = 2;

            TableRow row = new TableRow();
            TableCell cell = new TableCell { Width = new Unit(100, UnitType.Percentage) };

            m_IncludedRolesGrid.ID = "m_IncludedRolesGrid";
            m_IncludedRolesGrid.Visible = true;
            m_IncludedRolesGrid.Enabled = true;
            m_IncludedRolesGrid.Resizable = false;
            // Page sizes offered to the user; RecordPerPage below starts at the smallest, 5.
            m_IncludedRolesGrid.RecordPerPageOptions = "5, 10, 15";
            m_IncludedRolesGrid.Multiselect = true;
            m_IncludedRolesGrid.Height = new Unit(107);
            m_IncludedRolesGrid.RecordPerPage = 5;
            // Id becomes each row's key, so SelectedValues holds role ids that the click handlers
            // convert with Convert.ToInt32.
            m_IncludedRolesGrid.DataKeyField = "Id";
            m_IncludedRolesGrid.Width = new Unit(100, UnitType.Percentage);
            // Column
            var col = new GridControlColumn { Sortable = true, Width = 450, DataField = "Name", HeaderText = PolishResources.RoleName };
            m_IncludedRolesGrid.Columns.Add(col);
            // Column
            col = new GridControlColumn {Width = 150, Sortable = true, DataField = "Symbol", HeaderText = PolishResources.Symbol};
            m_IncludedRolesGrid.Columns.Add(col);
            // Column
            col = new GridControlColumn {Width = 100, Sortable = true, DataField = "IsActiveText", HeaderText = PolishResources.IsActive};
            m_IncludedRolesGrid.Columns.Add(col);
            // Column
            col = new GridControlColumn {Width = 100, Sortable = true, DataField = "Type", HeaderText = PolishResources.Type};
            m_IncludedRolesGrid.Columns.Add(col);

            var label = new Label
            {
                CssClass = "CSS_LabelTitle",
                Width = new Unit(100, UnitType.Percentage),
                Text = PolishResources.RoleToGroup
            };
            cell.Controls.Add(label);
            cell.Controls.Add(this.m_IncludedRolesGrid);
            row.Cells.Add(cell);
            table.Rows.Add(row);


            row = new TableRow();
            // ColumnSpan 2 and centre alignment let the add and remove buttons sit side by side
            // between the two grids.
            cell = new TableCell { Width = new Unit(100, UnitType.Percentage), ColumnSpan = 2, HorizontalAlign = HorizontalAlign.Center };
            m_IncludeRoleButton.ID = "m_IncludeRoleButton";
			m_IncludeRoleButton.Text = PolishResources.AddRole;
            m_IncludeRoleButton.Visible = true;
            m_IncludeRoleButton.CssClass = ButtonStyle;
            m_ExcludeRoleButton.ID = "m_ExcludeRoleButton";
			m_ExcludeRoleButton.Text = PolishResources.DelRole;
            m_ExcludeRoleButton.Visible = true;
            m_ExcludeRoleButton.CssClass = ButtonStyle;
            cell.Controls.Add(m_IncludeRoleButton);
            cell.Controls.Add(m_ExcludeRoleButton);
            row.Cells.Add(cell);
            table.Rows.Add(row);

            row = new TableRow();
            cell = new TableCell { Width = new Unit(100, UnitType.Percentage) };
            m_ExcludedRolesGrid.ID = "m_ExcludedRolesGrid";
            m_ExcludedRolesGrid.Visible = true;
            m_ExcludedRolesGrid.Enabled = true;
            m_ExcludedRolesGrid.Resizable = false;
            m_ExcludedRolesGrid.RecordPerPageOptions = "5, 10, 15";
            m_ExcludedRolesGrid.Multiselect = true;
            m_ExcludedRolesGrid.Height = new Unit(107);
            m_ExcludedRolesGrid.RecordPerPage = 5;
            m_ExcludedRolesGrid.DataKeyField = "Id";
            m_ExcludedRolesGrid.Width = new Unit(100, UnitType.Percentage);
            // Column
            col = new GridControlColumn { Sortable = true, Width = 450, DataField = "Name", HeaderText = PolishResources.RoleName };
            m_ExcludedRolesGrid.Columns.Add(col);
            // Column
            col = new GridControlColumn { Width = 150, Sortable = true, DataField = "Symbol", HeaderText = PolishResources.Symbol };
            m_ExcludedRolesGrid.Columns.Add(col);
            // Column
            col = new GridControlColumn { Width = 100, Sortable = true, DataField = "IsActiveText", HeaderText = PolishResources.IsActive };
            m_ExcludedRolesGrid.Columns.Add(col);
            // Column
            col = new GridControlColumn { Width = 100, Sortable = true, DataField = "Type", HeaderText = PolishResources.Type };
            m_ExcludedRolesGrid.Columns.Add(col);

            var label2 = new Label
            {
                CssClass = "CSS_LabelTitle",
                Width = new Unit(100, UnitType.Percentage),
                Text = PolishResources.RoleInSystem
            };
            cell.Controls.Add(label2);
            cell.Controls.Add(this.m_ExcludedRolesGrid);
            row.Cells.Add(cell);
            table.Rows.Add(row);

            this.Controls.Add(table);
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Handlers are attached on every request, so button clicks and grid refreshes raised by a
        /// postback reach them.
        /// </summary>
        protected override void OnInit(EventArgs a_e)
        {
            base.OnInit(a_e);
            this.m_IncludedRolesGrid.RefreshExt += this.IncludedRolesGridRefresh;
            this.m_IncludeRoleButton.Click += this.IncludeRoleClick;
            this.m_ExcludedRolesGrid.RefreshExt += this.ExcludedRolesGridRefresh;
            this.m_ExcludeRoleButton.Click += this.ExcludeRoleClick;
        }

        /// <summary>
        /// Visibility is set at pre-render, after event handlers have run, so a change to Editable
        /// during this request shows in this render.
        /// </summary>
        protected override void OnPreRender(EventArgs a_e)
        {
            base.OnPreRender(a_e);

            this.SetEnableProperty();
        }

        /// <summary>
        /// Moves the roles picked in the lower grid into the group held in RoleId.
        /// </summary>
        private void IncludeRoleClick(object a_sender, EventArgs a_e)
        {
            // Returns after IsRowSelected posts a warning, so the service is never called with an
            // empty id list.
            if (this.IsRowSelected(this.m_ExcludedRolesGrid) == false)
                return;

            // Each Register result is disposed when its using block ends, so these message
            // callbacks apply only to events raised during this AddToGroup call.
            using (DomainEvents.ActionSuccess.Register(() => AddMessage(PolishResources.AddingRoleToGroupSuccess + ".", VALIDATOR_TYPE.Information)))
            using (DomainEvents.AddRoleError.Register(() => AddMessage(PolishResources.AddingRoleToGroupError + ".", VALIDATOR_TYPE.ErrorMessage)))
            {
                var rolesIds = new Collection<int>();

                // Row ids selected in grid
                foreach (var rolesId in m_ExcludedRolesGrid.SelectedValues)
                {
                    rolesIds.Add(Convert.ToInt32(rolesId));
                }

                RoleService.AddToGroup(rolesIds, RoleId);
                // Clears the selection so the ids just moved are not still marked when the grids
                // refresh.
                m_ExcludedRolesGrid.SelectedValues.Clear();
            }
        }

        /// <summary>
        /// Removes the roles picked in the upper grid from the group. Failures are reported through
        /// DomainEvents.Error, and RoleId is passed as the first argument here.
        /// </summary>
        private void ExcludeRoleClick(object a_sender, EventArgs a_e)
        {
            if (this.IsRowSelected(this.m_IncludedRolesGrid) == false)
                return;

            using (DomainEvents.ActionSuccess.Register(() => AddMessage(PolishResources.RemoveRoleFromGroupSuccess + ".", VALIDATOR_TYPE.Information)))
            using (DomainEvents.Error.Register(() => AddMessage(PolishResources.RemoveRoleFromGroupError + ".", VALIDATOR_TYPE.ErrorMessage)))
            {
                var rolesIds = new Collection<int>();
                
                // Row ids selected in grid
                foreach (var rolesId in m_IncludedRolesGrid.SelectedValues)
                {
                    rolesIds.Add(Convert.ToInt32(rolesId));
                }

                RoleService.RemoveRolesFromGroup(RoleId, rolesIds);
                m_IncludedRolesGrid.SelectedValues.Clear();
            }
        }

        /// <summary>
        /// Supplies one page of the roles already in the group. Both outputs start as 0 and null,
        /// so the grid receives no rows when the conversion returns null. The skip count treats
        /// a_nRowPosition as a 1-based page number: with page size 5 and position 3 it is (3-1)*5 =
        /// 10, so rows 11 to 15 are requested.
        /// </summary>
        void IncludedRolesGridRefresh(out int a_nAllItemCount, out DataTable a_oDataSource, int a_nPageSize, int a_nRowPosition, string a_strSortBy, string a_strSortOrder, IDictionary<string, string> a_aParams)
        {
            a_nAllItemCount = 0;
            a_oDataSource = null;

            // The grid sorts by the display column, but the service sorts by the underlying
            // IsActive property.
            if (a_strSortBy == "IsActiveText")
                a_strSortBy = "IsActive";

			using (DomainEvents.SearchError.Register(() => AddMessage(PolishResources.ErrorOccuredMsg, VALIDATOR_TYPE.ErrorMessage)))
			using (DomainEvents.SearchError.Register(() => AddMessage(PolishResources.ErrorOccuredMsg, VALIDATOR_TYPE.ErrorMessage)))
			{
				// Only the exact string "ASC" gives ascending order, so "asc" and "DESC" both sort
				// descending. a_nAllItemCount receives the total row count that the pager uses.
				var apps = RoleService.GetActivedInGroup(RoleId, (a_nRowPosition - 1) * a_nPageSize, a_nPageSize, a_strSortBy, a_strSortOrder.Equals("ASC"), out a_nAllItemCount);

                var dtApps = RoleService.ConvertListToDataTable(apps);
                if (dtApps == null)
                    return;

                // Adds the Yes/No text column and relabels Type before the table reaches the grid.
                AddTextColumnTranslatingBoolColumnValues(dtApps, "IsActive", "IsActiveText");

                a_oDataSource = dtApps;
            }
        }

        /// <summary>
        /// Same paging and sorting as the included grid, but also passes Applications so that only
        /// roles from those applications are offered. Applications may be null when the current
        /// user is not a UserInfo.
        /// </summary>
        void ExcludedRolesGridRefresh(out int a_nAllItemCount, out DataTable a_oDataSource, int a_nPageSize, int a_nRowPosition, string a_strSortBy, string a_strSortOrder, IDictionary<string, string> a_aParams)
        {
            a_nAllItemCount = 0;
            a_oDataSource = null;

            if (a_strSortBy == "IsActiveText")
                a_strSortBy = "IsActive";

			using (DomainEvents.SearchError.Register(() => AddMessage(PolishResources.ErrorOccuredMsg, VALIDATOR_TYPE.ErrorMessage)))
			{
				var apps = RoleService.GetUnactivedInGroup(RoleId, Applications, (a_nRowPosition - 1) * a_nPageSize, a_nPageSize, a_strSortBy, a_strSortOrder.Equals("ASC"), out a_nAllItemCount);
				
                var dtApps = RoleService.ConvertListToDataTable(apps);
                if (dtApps == null)
                    return;

                AddTextColumnTranslatingBoolColumnValues(dtApps, "IsActive", "IsActiveText");

                a_oDataSource = dtApps;
            }
        }        

        /// <summary>
        /// Adds a text column holding Yes or No for each row's boolean column, and replaces each
        /// row's Type value with the Group or Role label. When the boolean column is absent it
        /// returns at once, so Type is left untouched as well.
        /// </summary>
        static void AddTextColumnTranslatingBoolColumnValues(DataTable a_dtApps, string a_boolColName, string a_textColName)
        {
            if(a_dtApps.Columns[a_boolColName] == null)
                return;

            // DataColumnCollection.Add with only a name creates a string column, which can hold
            // the localized labels.
            a_dtApps.Columns.Add(a_textColName);
            foreach (DataRow row in a_dtApps.Rows)
            {
                var isActive = false;
                // A value that does not parse as a boolean counts as false; for example DBNull
                // turns into an empty string, so the row shows No.
                Boolean.TryParse((row[a_boolColName] != null) ? row[a_boolColName].ToString() : string.Empty, out isActive);
                row[a_textColName] = isActive
                                     ? PolishResources.Yes
                                     : PolishResources.No;
                // Type is compared against the character form of ROLE_TYPE.GROUP, and anything
                // else is labelled Role. This assumes a Type column exists.
                row["Type"] = row["Type"].ToString() == Convert.ToChar(ROLE_TYPE.GROUP).ToString() ? PolishResources.Group : PolishResources.Role;
            }
        }

        /// <summary>
        /// Only the two buttons depend on Editable; the grids stay visible and selectable either
        /// way.
        /// </summary>
        void SetEnableProperty()
        {
            this.m_IncludeRoleButton.Visible = this.m_ExcludeRoleButton.Visible = this.Editable;
        }

        /// <summary>
        /// Posts a warning and returns false when the grid has nothing selected; both click
        /// handlers use it as their guard.
        /// </summary>
        bool IsRowSelected(IGrid a_grid)
        {
			if (a_grid.SelectedValues.Count <= 0)
			{
				AddMessage (PolishResources.RowNotSelected, VALIDATOR_TYPE.Warning);
				return false;
			}

			return true;
        }
        #endregion
    }
}
