/*
 * Shows which roles belong to one profile and lets the user move roles into and out of it. The
 * upper grid lists roles active in the profile and the lower grid lists the other roles for it;
 * both fetch each page on demand through RefreshExt handlers that call IRoleServices. The add
 * button takes the row selected in the lower grid and the remove button the row selected in the
 * upper grid, each calling IProfileServices and reporting the outcome as a message. ProfileId,
 * AccountId and Editable must be set by the parent on every request, while AppId is kept in view
 * state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using DataTableConverter;
using Role.ServiceLayer;
using Role.ServiceLayer.Interfaces;
using Vip.DomainModel.Events;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.Role.Resources;
using Unit = System.Web.UI.WebControls.Unit;
using WebControl = System.Web.UI.WebControls.WebControl;

namespace RentaRel.Identity.Provider.WebControls.Role.Profile
{
   public class ProfileRoles : MessageControl
   {

      public ProfileRoles()
      {
         m_IncludeRoleButton = new Button();
         m_IncludedRolesGrid = new GridControlExt();
         m_ExcludeRoleButton = new Button();
         m_ExcludedRolesGrid = new GridControlExt();
         LabelStyle = "CSS_Label";
         ButtonStyle = "CSS_Button";
         TextBoxStyle = "CSS_TextBox";
      }

      #region Properties
      /// <summary>
      /// Plain properties, not in view state: they start at 0 on each request until the parent
      /// assigns them.
      /// </summary>
      public int ProfileId { get; set; }
      public int AccountId { get; set; }

      public int AppId
      {
         // Stored under the key "ApplicationId", so it survives postbacks; reads -1 until set.
         get { return ViewState["ApplicationId"] == null ? -1 : (int)ViewState["ApplicationId"]; }
         set { ViewState["ApplicationId"] = value; }
      }
      public bool Editable { get; set; }
      /// <summary>
      /// Both service properties resolve through ObjectBuilder on every access rather than holding
      /// an instance.
      /// </summary>
      public static IProfileServices ProfService
      {
         get
         {
            return RentaRel.Framework.ObjectBuilder.GetInstance<IProfileServices>();
         }
      }

      public static IRoleServices RoleService
      {
         get
         {
            return RentaRel.Framework.ObjectBuilder.GetInstance<IRoleServices>();
         }
      }

      #region Style Properties
      public string ButtonStyle { get; set; }
      public string LabelStyle { get; set; }
      public string TextBoxStyle { get; set; }
      #endregion
      #endregion


      #region Controls

      private readonly Button m_ExcludeRoleButton;
      private readonly GridControlExt m_IncludedRolesGrid;
      private readonly Button m_IncludeRoleButton;
      private readonly GridControlExt m_ExcludedRolesGrid;
      #endregion

      protected override void CreateChildControls()
      {
         // Three stacked rows: the profile's roles under a title, the add and remove buttons
         // centred, then the remaining roles under their own title.
         var outerTable = new Table {Width = new Unit(100, UnitType.Percentage)};
         outerTable.Style[HtmlTextWriterStyle.TextAlign] = "left";
         outerTable.Width = new Unit(100, UnitType.Percentage);
         outerTable.CellSpacing = 2;
         outerTable.CellPadding = 2;
         #region Included Roles tables

         TableRow outerRow;
         TableCell outerCell;
         outerRow = new TableRow();
         outerCell = new TableCell {Width = new Unit(100, UnitType.Percentage)};
         #region Grid

         // Fixed IDs keep the grids' and buttons' postback names stable across requests, so
         // selections and clicks are matched up.
         m_IncludedRolesGrid.ID = "m_IncludedRolesGrid";
         m_IncludedRolesGrid.Visible = true;
         m_IncludedRolesGrid.Enabled = true;
         m_IncludedRolesGrid.Resizable = false;
         // Paging starts at 5 rows with 5, 10 or 15 offered; single selection matches the
         // handlers, which use only the first selected value.
         m_IncludedRolesGrid.RecordPerPageOptions = "5, 10, 15";
         m_IncludedRolesGrid.Multiselect = false;
         m_IncludedRolesGrid.Height = 107;
         m_IncludedRolesGrid.RecordPerPage = 5;
         // The Id field becomes the selected value that the add and remove handlers convert to a
         // role id.
         m_IncludedRolesGrid.DataKeyField = "Id";
         m_IncludedRolesGrid.Width = new Unit(100, UnitType.Percentage);
         m_IncludedRolesGrid.ShowToggleBtn = false;

         var column = new GridControlColumn
                         {Sortable = true, Width = 430, DataField = "Name", HeaderText = PolishResources.RoleName};
         m_IncludedRolesGrid.Columns.Add(column);

         column = new GridControlColumn
                     {Width = 150, Sortable = true, DataField = "Symbol", HeaderText = PolishResources.Symbol};
         m_IncludedRolesGrid.Columns.Add(column);

         column = new GridControlColumn
                     {Width = 100, Sortable = true, DataField = "Description", HeaderText = PolishResources.Description};
         m_IncludedRolesGrid.Columns.Add(column);

         // IsActiveText is not a service field: the refresh handlers add it by translating
         // IsActive to text.
         column = new GridControlColumn
                     {Width = 100, Sortable = true, DataField = "IsActiveText", HeaderText = PolishResources.IsActive};
         m_IncludedRolesGrid.Columns.Add(column);
         #endregion

         var label = new Label
                        {
                           CssClass = "CSS_LabelTitle",
                           Width = new Unit(100, UnitType.Percentage),
                           Text = PolishResources.RoleToProfile
                        };

         outerCell.Controls.Add(label);
         outerCell.Controls.Add(m_IncludedRolesGrid);
         outerRow.Cells.Add(outerCell);
         outerTable.Rows.Add(outerRow);
         #endregion
         #region Buttons
         outerRow = new TableRow();
         outerCell = new TableCell();
         outerCell.Width = new Unit(100, UnitType.Percentage);
         outerCell.ColumnSpan = 2;
         outerCell.HorizontalAlign = HorizontalAlign.Center;

         m_IncludeRoleButton.ID = "m_IncludeRoleButton";
         m_IncludeRoleButton.Text = PolishResources.AddRole;
         m_IncludeRoleButton.Visible = true;
         m_IncludeRoleButton.CssClass = ButtonStyle;

         m_ExcludeRoleButton.ID = "m_ExcludeRoleButton";
         m_ExcludeRoleButton.Text = PolishResources.DelRole;
         m_ExcludeRoleButton.Visible = true;
         m_ExcludeRoleButton.CssClass = ButtonStyle;

         outerCell.Controls.Add(m_IncludeRoleButton);
         outerCell.Controls.Add(m_ExcludeRoleButton);
         outerRow.Cells.Add(outerCell);
         outerTable.Rows.Add(outerRow);
         #endregion
         #region Excluded Roles tables

         outerRow = new TableRow();
         outerCell = new TableCell {Width = new Unit(100, UnitType.Percentage)};
         #region Grid

         m_ExcludedRolesGrid.ID = "m_ExcludedRolesGrid";
         m_ExcludedRolesGrid.Visible = true;
         m_ExcludedRolesGrid.Enabled = true;
         m_ExcludedRolesGrid.Resizable = false;
         m_ExcludedRolesGrid.RecordPerPageOptions = "5, 10, 15";
         m_ExcludedRolesGrid.Multiselect = false;
         m_ExcludedRolesGrid.Height = 107;
         m_ExcludedRolesGrid.RecordPerPage = 5;
         m_ExcludedRolesGrid.DataKeyField = "Id";
         m_ExcludedRolesGrid.Width = new Unit(100, UnitType.Percentage);
         m_ExcludedRolesGrid.ShowToggleBtn = false;

         // Same four columns as the upper grid, fed by the same kind of converted table.
         column = new GridControlColumn
                     {Sortable = true, Width = 430, DataField = "Name", HeaderText = PolishResources.RoleName};
         m_ExcludedRolesGrid.Columns.Add(column);

         column = new GridControlColumn
                     {Width = 150, Sortable = true, DataField = "Symbol", HeaderText = PolishResources.Symbol};
         m_ExcludedRolesGrid.Columns.Add(column);

         column = new GridControlColumn
                     {Width = 100, Sortable = true, DataField = "Description", HeaderText = PolishResources.Description};
         m_ExcludedRolesGrid.Columns.Add(column);

         column = new GridControlColumn
                     {Width = 100, Sortable = true, DataField = "IsActiveText", HeaderText = PolishResources.IsActive};
         m_ExcludedRolesGrid.Columns.Add(column);
         #endregion

         var label2 = new Label
                         {
                            CssClass = "CSS_LabelTitle",
                            Width = new Unit(100, UnitType.Percentage),
                            Text = PolishResources.RoleInSystem
                         };

         outerCell.Controls.Add(label2);
         outerCell.Controls.Add(m_ExcludedRolesGrid);
         outerRow.Cells.Add(outerCell);
         outerTable.Rows.Add(outerRow);
         #endregion

         Controls.Add(outerTable);
      }



      protected override void OnInit(EventArgs a_e)
      {
         base.OnInit(a_e);
         // Attached in OnInit so grid refresh requests and button clicks arriving with a postback
         // are handled.
         m_IncludedRolesGrid.RefreshExt += IncludedRolesGridRefresh;
         m_IncludeRoleButton.Click += IncludeRoleClick;

         m_ExcludedRolesGrid.RefreshExt += ExcludedRolesGridRefresh;
         m_ExcludeRoleButton.Click += ExcludeRoleClick;
      }
      protected override void OnPreRender(EventArgs a_e)
      {
         base.OnPreRender(a_e);
         // Done at PreRender so the button visibility reflects the Editable value the parent
         // assigns during its OnLoad.
         SetEnableProperty();
      }



      private void IncludeRoleClick(object a_sender, EventArgs a_e)
      {
         // Warns and stops when nothing is selected in the lower grid.
         if (!IsRowSelected(m_ExcludedRolesGrid))
         {
            return;
         }

         // The success and error callbacks are scoped by the using blocks, so whichever event the
         // service raises during AddRole adds the matching message.
         using (DomainEvents.ActionSuccess.Register(() => AddMessage(
            PolishResources.IncludingRoleInProfileSuccess + ".",
            VALIDATOR_TYPE.SUCCESS_VALIDATOR)))
         {
            using (DomainEvents.Error.Register(() => AddMessage(
               PolishResources.IncludingRoleInProfileErr + ".",
               VALIDATOR_TYPE.ERROR_VALIDATOR)))
            {
               // The first selected key of the lower grid is converted to an int role id and added
               // to this profile.
               ProfService.AddRole(ProfileId,Convert.ToInt32(m_ExcludedRolesGrid.SelectedValues[0]));
               // Cleared after the call so no stale key stays selected on the next request.
               m_ExcludedRolesGrid.SelectedValues.Clear();
            }
         }
      }
      private void ExcludeRoleClick(object a_sender, EventArgs a_e)
      {
         // Warns and stops when nothing is selected in the upper grid.
         if (!IsRowSelected(m_IncludedRolesGrid))
         {
            return;
         }
         using (DomainEvents.ActionSuccess.Register(() => AddMessage(
            PolishResources.DeactivatingRoleInProfileSuccess+ ".",
            VALIDATOR_TYPE.SUCCESS_VALIDATOR)))
         {
            using (DomainEvents.Error.Register(() => AddMessage(
               PolishResources.DeactivatingRoleInProfileError+ ".",
               VALIDATOR_TYPE.ERROR_VALIDATOR)))
            {
               // The first selected key of the upper grid is converted to an int role id and
               // removed from this profile.
               ProfService.RemoveRole(
                  ProfileId, Convert.ToInt32(m_IncludedRolesGrid.SelectedValues[0]));
               m_IncludedRolesGrid.SelectedValues.Clear();
            }
         }
      }



      private void IncludedRolesGridRefresh(out int a_nAllItemCount, out DataTable a_oDataSource, int a_nPageSize,
                                            int a_nRowPosition, string a_strSortBy, string a_strSortOrder,
                                            IDictionary<string, string> a_aParams)
      {
         // Outputs get defaults first because out parameters must be assigned; if no table is
         // produced the grid gets a null source.
         a_nAllItemCount = 0;
         a_oDataSource = null;
         // The grid sorts by the display column, which the service does not know, so it is mapped
         // back to IsActive.
         if (a_strSortBy == "IsActiveText")
         {
            a_strSortBy = "IsActive";
         }
         // A search error raised by the service during the call is reported with the generic error
         // message.
         using (DomainEvents.SearchError.Register(() => AddMessage(PolishResources.ErrorOccuredMsg, VALIDATOR_TYPE.ERROR_VALIDATOR)))
         {
            // Offset is (a_nRowPosition - 1) * a_nPageSize: position 3 with page size 5 skips 10
            // rows. Sorting is ascending only when the order is exactly "ASC"; any other value
            // sorts descending.
            var result = RoleService.GetActivedInProfile(
               ProfileId, (a_nRowPosition - 1)*a_nPageSize, a_strSortBy,
               a_strSortOrder.Equals("ASC"), a_nPageSize, out a_nAllItemCount);

            var table = result.ConvertToDataTable();
            if (table != null)
            {
               // Adds the Yes or No text shown in the IsActiveText column before the table is
               // handed to the grid.
               AddTextColumnTranslatingBoolColumnValues(table, "IsActive", "IsActiveText");
               a_oDataSource = table;
            }
         }
      }

      private void ExcludedRolesGridRefresh(out int a_nAllItemCount, out DataTable a_oDataSource, int a_nPageSize,
                                            int a_nRowPosition, string a_strSortBy, string a_strSortOrder,
                                            IDictionary<string, string> a_aParams)
      {
         a_nAllItemCount = 0;
         a_oDataSource = null;
         if (a_strSortBy == "IsActiveText")
         {
            a_strSortBy = "IsActive";
         }
         using (DomainEvents.SearchError.Register(() => AddMessage(PolishResources.ErrorOccuredMsg, VALIDATOR_TYPE.ERROR_VALIDATOR)))
         {
            // Unlike the upper grid's query, this one also takes AppId, so it depends on the
            // parent having set the application id.
            var result = RoleService.GetUnactivedInProfile(
               AppId,
               ProfileId,
               (a_nRowPosition - 1) * a_nPageSize,
               a_strSortBy,
               a_strSortOrder.Equals("ASC"),
               a_nPageSize,
               out a_nAllItemCount);

            // When conversion yields no table, a_oDataSource stays null while the total count
            // already came from the service.
            var table = result.ConvertToDataTable();
            if (table != null)
            {
               AddTextColumnTranslatingBoolColumnValues(table, "IsActive", "IsActiveText");
               a_oDataSource = table;
            }
         }
      }


      private static void AddTextColumnTranslatingBoolColumnValues(
         DataTable a_dtApps, string a_boolColName, string a_textColName)
      {
         // Returns without adding the text column when the bool column is absent.
         if (a_dtApps.Columns[a_boolColName] == null)
         {
            return;
         }

         a_dtApps.Columns.Add(a_textColName);

         foreach (DataRow dr in a_dtApps.Rows)
         {
            bool actived;
            // Each value is parsed from its string form: "True" gives Yes, while "False", an empty
            // value or anything unparseable gives No.
            bool.TryParse(dr[a_boolColName]!=null? dr[a_boolColName].ToString():string.Empty, out actived);
            dr[a_textColName] = actived ? PolishResources.Yes : PolishResources.No;
         }
      }

      private void SetEnableProperty()
      {
         // Both buttons are hidden when the control is not editable, so a read-only view offers no
         // way to change roles.
         m_IncludeRoleButton.Visible
            = m_ExcludeRoleButton.Visible = Editable;
      }

      private bool IsRowSelected(IGrid a_grid)
      {
         // True when at least one row is selected; otherwise it adds a warning message and returns
         // false, letting callers simply return.
         var returnVal = true;
         if (a_grid.SelectedValues.Count <= 0)
         {
            returnVal = false;
            AddMessage(PolishResources.RowNotSelected, VALIDATOR_TYPE.WARNING_VALIDATOR);
         }
         return returnVal;
      }
   }
}
