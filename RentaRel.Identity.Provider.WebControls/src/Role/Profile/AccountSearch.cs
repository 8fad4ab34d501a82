/*
 * Provides an ASP.NET web control for searching accounts by application, role, login, first name
 * and surname, listing the matches in a sortable, paged grid and moving on to a profile view for
 * the selected row. CreateChildControls builds a SearchPanel whose two templates fill this
 * control's text box, drop-down and button fields, so those fields are usable only after
 * EnsureChildControls. SaveState copies the criteria and grid position into a ProfileStateItem,
 * and LoadState copies them back. FindItems reads its criteria from that state rather than from
 * the boxes. OnPreRender fills both drop-downs and registers a ChangeRoles script that refreshes
 * the roles panel when the application changes.
 */
#region Imports

using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Role.ServiceLayer.Interfaces;
using RentaRel.Identity.Provider.WebControls.Role.Resources;
using RentaRel.Framework;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Identity.Provider.WebControls.Common;
using Vip.DomainModel.Events;
using Role.ServiceLayer;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;

#endregion

namespace RentaRel.Identity.Provider.WebControls.Role.Profile
{
    public class AccountSearch : ClaimDrivenControl, IControlState<ProfileStateItem>
    {
        #region Private Fields

        /// <summary>
        /// Backing store for ControlState, created with defaults on first read when nothing has
        /// assigned it.
        /// </summary>
        private ProfileStateItem m_controlState;
        /// <summary>
        /// The search panel is created in CreateChildControls; the controls below are created by
        /// the two templates, so they stay null until the panel instantiates them.
        /// </summary>
        protected SearchPanel m_searchPanel;
        protected UpdatePanelControl m_rolesPanel;
        protected TextBoxControlExt m_nameTB;
        protected TextBoxControlExt m_firstNameTB;
        protected TextBoxControlExt m_surnameTB;
        protected TextBoxControl m_primaryIdTB;
        protected TextBoxControl m_secondaryIdTB;
        protected DropDownListControl m_applications;
        protected DropDownListControl m_roles;
        protected Button m_showProfilesButton;

        private string m_labelStyle;
        private string m_buttonStyle;
        /// <summary>
        /// Sentinel value for the "All" option in both drop-downs; FindItems turns it into a null
        /// filter.
        /// </summary>
        private const string DROPDOWN_DEFAULT_VAL = "-1";

        #endregion

        #region Public Properties

        public string LabelStyle
        {
            get
            {
                return m_labelStyle;
            }
            set
            {
                m_labelStyle = value;
                // The constructor runs before the panel exists, so only the stored value is kept
                // then, and CreateChildControls passes it on later.
                if (m_searchPanel != null)
                {
                    m_searchPanel.LabelClass = value;
                }
            }
        }

        /// <summary>
        /// Read only by the criteria template when it builds the text boxes, so changing it
        /// afterwards does not restyle boxes that already exist.
        /// </summary>
        public string TextBoxStyle { get; set; }

        public string ButtonStyle
        {
            get
            {
                return m_buttonStyle;
            }
            set
            {
                m_buttonStyle = value;
                if (m_searchPanel != null)
                {
                    m_searchPanel.ButtonClass = value;
                }
            }
        }

        public string DropDownStyle { get; set; }

        #endregion

        #region Private Properties

        /// <summary>
        /// Resolved through ObjectBuilder on every access; nothing is cached in this control.
        /// </summary>
        private static IAppServices AppServices
        {
            get
            {
                return ObjectBuilder.GetInstance<IAppServices>();
            }
        }

        private static IRoleServices RoleServices
        {
            get { return ObjectBuilder.GetInstance<IRoleServices>(); }
        }

        private static IAccountServices AccountServices
        {
            get { return ObjectBuilder.GetInstance<IAccountServices>(); }
        }

        #endregion

        #region IControlState<ProfileStateItem> Members

        public ProfileStateItem ControlState
        {
            get
            {
                // Both ids default to "-1" so that Convert.ToInt32 in FindItems yields the "All"
                // sentinel before any state has been saved; the paging, sorting and id box fields
                // are left unset.
                if (m_controlState == null)
                {
                    m_controlState = new ProfileStateItem
                    {
                        ResultPanelVisible = true,
                        Name = string.Empty,
                        FirstName = string.Empty,
                        Surname = string.Empty,
                        SelectedAppId = DROPDOWN_DEFAULT_VAL,
                        SelectedRoleId = DROPDOWN_DEFAULT_VAL
                    };
                }

                return m_controlState;
            }
            set
            {
                m_controlState = value;
            }
        }

        /// <summary>
        /// When it is greater than zero, FindItems passes it as an account restriction; zero or a
        /// negative value means no restriction.
        /// </summary>
        public int ConstraintAccountId { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Because child controls do not exist yet, these setters only store the style names for
        /// the templates and the panel to read.
        /// </summary>
        public AccountSearch()
        {
            LabelStyle = "CSS_Label";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";
            DropDownStyle = "CSS_DropDown";
        }

        #endregion

        #region Overriden Methods

        protected override void CreateChildControls()
        {
            // Clearing first keeps a repeated call from adding a second script manager, panel and
            // set of grid columns.
            this.Controls.Clear();

            base.CreateChildControls();

            //Create script manager to support AJAX
            if (this.Page == null || ScriptManager.GetCurrent(this.Page) == null)
            {
                // Added only when the page has no ScriptManager, or when there is no page to
                // check, so the page never gets two of them.
                this.Controls.Add(new ScriptManager { ID = "m_scriptManager" });
            }

            //Create searchbox
            this.m_searchPanel = new SearchPanel
            {
                ID = "m_searchPanel",
                CriteriaBoxTemplate = new CriteriaBoxTemplate { Owner = this },
                SelectedItemToolbarTemplate = new SelectedItemToolbarTemplate { Owner = this },
                SearchErrorDomainEvent = DomainEvents.SearchError,
                LabelClass = this.LabelStyle,
                ButtonClass = ButtonStyle,
                FindItemsDelegate = new FindItemsDelegate(FindItems)
            };
            // Validation hooks: ValidatingCriteria can cancel the search with a message, and
            // ValidatedCriteria saves the accepted criteria into ControlState.
            this.m_searchPanel.ValidatingCriteria += new System.EventHandler<ValidatingCriteriaEventArgs>(this.m_searchPanel_ValidatingCriteria);
            this.m_searchPanel.ValidatedCriteria += new System.EventHandler<System.EventArgs>(this.m_searchPanel_ValidatedCriteria);

            this.Controls.Add(m_searchPanel);

            //Create grid
            var grid = m_searchPanel.ResultGrid;
            // Row keys come from the account "Id", so SelectedValues holds account ids, which
            // ShowProfilesClick passes on.
            grid.DataKeyField = "Id";

            RentaRel.Framework.Web.WebControls.GridControlColumn column;
            column = new Framework.Web.WebControls.GridControlColumn { Sortable = true, Width = Unit.Empty, DataField = "Name", HeaderText = PolishResources.Login };
            grid.Columns.Add(column);
            // The Login column, bound to "Name", is the sort used when no other sort has been
            // chosen.
            grid.DefaultSortColumn = column.DataField;

            column = new Framework.Web.WebControls.GridControlColumn { Width = Unit.Empty, Sortable = true, DataField = "FirstName", HeaderText = PolishResources.FirstName };
            grid.Columns.Add(column);

            column = new Framework.Web.WebControls.GridControlColumn { Width = Unit.Empty, Sortable = true, DataField = "Surname", HeaderText = PolishResources.Surname };
            grid.Columns.Add(column);
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            // The saved page size is applied only when it is present and positive;
            // EnsureChildControls is needed because the grid may not exist yet at this stage.
            if (ControlState.RecordPerPage.HasValue)
            {
                if (ControlState.RecordPerPage.Value > 0)
                {
                    this.EnsureChildControls();
                    m_searchPanel.ResultGrid.RecordPerPage = ControlState.RecordPerPage;
                }
            }
        }

        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            // Registers this control's ClientID and the name of its ConstraintAccountId property
            // with ClaimDrivenModifier, together with an expression of type
            // ClaimAccountUnitRestriction.
            ClaimDrivenModifier.AddControlToModify(ClientID
                , "ConstraintAccountId"
                , new ClaimsDrivenModifierExpression("VIP_HUNT_LCL_EDT"
                , ExpressionType.ClaimAccountUnitRestriction));

        }

        protected override void OnPreRender(System.EventArgs a_e)
        {
            base.OnPreRender(a_e);
            // Binding at prerender runs after postback events, so the roles list reflects the
            // application selected in this request.
            this.BindData();

            this.RegisterChangeRolesScript();
        }

        protected override void LoadState()
        {
            base.LoadState();
            // Makes sure the template-created fields are not null before any of them is assigned.
            this.EnsureChildControls();
            m_applications.SelectedValue = ControlState.SelectedAppId;
            m_roles.SelectedValue = ControlState.SelectedRoleId;
            m_nameTB.Text = ControlState.Name;
            m_firstNameTB.Text = ControlState.FirstName;
            m_primaryIdTB.Text = ControlState.PrimaryId;
            m_secondaryIdTB.Text = ControlState.SecondaryId;
            m_surnameTB.Text = ControlState.Surname;

            m_searchPanel.ResultPanelVisible = ControlState.ResultPanelVisible;
            var grid = m_searchPanel.ResultGrid;
            // A null IsSortingAscending leaves the grid's current sort order unchanged; true maps
            // to "asc" and false to "desc".
            grid.SortOrder = ControlState.IsSortingAscending.HasValue ? (ControlState.IsSortingAscending.Value ? "asc" : "desc") : grid.SortOrder;
            grid.SortName = ControlState.SortByField;
            // A selection is restored only when one was saved as a non-empty value.
            if (!string.IsNullOrEmpty(ControlState.GridSelectedItem))
            {
                grid.SetSelectedValue(ControlState.GridSelectedItem);
            }
            if (ControlState.RecordPerPage.HasValue)
            {
                if (ControlState.RecordPerPage.Value > 0)
                {
                    grid.RecordPerPage = ControlState.RecordPerPage;
                }
            }
            // The current page is restored only when it is positive, so null or zero leaves the
            // grid on its own page.
            if (ControlState.CurrentPageList.HasValue)
            {
                if (ControlState.CurrentPageList.Value > 0)
                {
                    grid.CurrentPage = ControlState.CurrentPageList;
                }
            }
        }

        protected override void SaveState()
        {
            base.SaveState();
            // The boxes and the grid must exist before their values can be read back into state.
            this.EnsureChildControls();
            ControlState.SelectedAppId = m_applications.SelectedValue;
            ControlState.SelectedRoleId = m_roles.SelectedValue;
            ControlState.Name = m_nameTB.Text;
            ControlState.FirstName = m_firstNameTB.Text;
            ControlState.Surname = m_surnameTB.Text;
            ControlState.PrimaryId = m_primaryIdTB.Text;
            ControlState.SecondaryId = m_secondaryIdTB.Text;

            ControlState.ResultPanelVisible = m_searchPanel.ResultPanelVisible;
            var grid = m_searchPanel.ResultGrid;
            ControlState.SortByField = grid.SortName;
            // Any non-null order is reduced to a bool: "asc" in any letter case becomes true, and
            // every other string, for example "desc", becomes false; a null order stays null.
            ControlState.IsSortingAscending = grid.SortOrder == null ? (System.Nullable<bool>)null : grid.SortOrder.Equals("asc", StringComparison.OrdinalIgnoreCase);
            ControlState.RecordPerPage = grid.RecordPerPage;
            // Only the first selected value is kept, or null when nothing is selected.
            ControlState.GridSelectedItem = grid.SelectedValues.Count > 0 ? grid.SelectedValues[0] : null;
            ControlState.CurrentPageList = grid.CurrentPage;
        }

        #endregion

        #region Private Methods

        private void RegisterChangeRolesScript()
        {
            var script = new System.Text.StringBuilder();

            script.Append("<script>");

            script.Append("function ChangeRoles()");
            script.Append("{");
            // The function body is the roles panel's client refresh call, so ChangeRoles reloads
            // only that panel.
            script.AppendFormat("{0};", m_rolesPanel.ClientRefreshMethod);
            script.Append("}");

            script.Append("</script>");

            // Registered once per page under the key "ChangeRoles"; the applications drop-down
            // calls this function through its OnChangeClient setting.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered("ChangeRoles"))
            {
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "ChangeRoles", script.ToString());
            }
        }

        private void BindData()
        {
            // The "All" option always comes first under "-1". Roles are loaded only when a real
            // application is selected, so with "-1" or an empty value the list holds just "All".
            m_roles.AddOptionDefault(DROPDOWN_DEFAULT_VAL, PolishResources.All);
            int allItemCount;
            if (!string.IsNullOrEmpty(m_applications.SelectedValue) && m_applications.SelectedValue != DROPDOWN_DEFAULT_VAL)
            {
                // Only active roles of the chosen application are listed; the total count returned
                // through allItemCount is not used.
                foreach (RoleDT role in RoleServices.GetActivedInApplication(Convert.ToInt32(m_applications.SelectedValue), null, null, null, null, out allItemCount))
                {
                    m_roles.AddOption(role.Id.ToString(), role.Name);
                }
            }

            // Applications are listed through AppServices.Find, with ConstraintApplications passed
            // as one of its filters.
            m_applications.AddOptionDefault(DROPDOWN_DEFAULT_VAL, PolishResources.All);
            foreach (ApplicationDT application in AppServices
                                                            .Find(null, null, ConstraintApplications, null, null, null, null, out allItemCount))
            {
                m_applications.AddOption(application.Id.ToString(), application.Name);
            }
        }

        private void ShowProfilesClick(object a_sender, System.EventArgs a_e)
        {
            // Does nothing when no grid row is selected.
            if (m_searchPanel.IsRowSelected())
            {
                QueryArgNavigation arg = new QueryArgNavigation();
                arg.Key = "ProfileSearch";
                arg.CommandName = "ProfileSearch";
                // The first selected key, an account id because of the grid's DataKeyField, is
                // sent with Editable set to "true" under the "ProfileSearch" key and command.
                arg.Params.Add("Id", m_searchPanel.ResultGrid.SelectedValues[0]);
                arg.Params.Add("Editable", "true");

                MoveNext(arg);
            }
        }

        private DataTable FindItems(int? a_firstIndex, int? a_maxCount, string a_sortedProperty, bool? a_sortAscending, out int a_allItemCount)
        {
            // Criteria come from ControlState, not from the boxes. For example, "-1" becomes -1,
            // which matches the default and turns into null (no filter), while "7" becomes 7. A
            // null id string converts to 0 and is then treated as a real id, and a non-numeric
            // string throws a FormatException.
            int appId = Convert.ToInt32(ControlState.SelectedAppId);
            int roleId = Convert.ToInt32(ControlState.SelectedRoleId);
            int defaultValue = Convert.ToInt32(DROPDOWN_DEFAULT_VAL);
            int? selectedApplicationId = appId == defaultValue ? (int?)null : appId;
            int? selectedRoleId = roleId == defaultValue ? (int?)null : roleId;

            string accountName = ControlState.Name;
            string accountSurname = ControlState.Surname;
            string accountFirstName = ControlState.FirstName;
            // Zero or a negative value becomes null, so the account restriction is applied only
            // for positive ids.
            int? constraintAccountId = ConstraintAccountId > 0 ? ConstraintAccountId : (System.Nullable<int>)null;
            
            // Paging and sorting arguments are passed through unchanged from the search panel. The
            // total match count comes back through a_allItemCount for the grid's pager, and the
            // returned objects are converted into a DataTable for binding.
            return DataTableConverter.DataTableConverter.ConvertToDataTable(AccountServices
                        .Find(selectedApplicationId, accountName, accountSurname, accountFirstName, selectedRoleId, ConstraintApplications, constraintAccountId, a_firstIndex, a_maxCount, a_sortedProperty, a_sortAscending, out a_allItemCount));
        }

        #endregion

        #region Eventy

        private void m_searchPanel_ValidatingCriteria(object sender, ValidatingCriteriaEventArgs e)
        {
            string message;
            // The checks short-circuit in the order login, first name, surname, so the message
            // comes from the first box that fails. When all of them pass, the message is whatever
            // the surname check produced.
            e.Cancel = !m_nameTB.Validate(out message)
                        || !m_firstNameTB.Validate(out message)
                        || !m_surnameTB.Validate(out message);

            e.Message = message;

        }

        private void m_searchPanel_ValidatedCriteria(object sender, System.EventArgs e)
        {
            // Copies the accepted criteria from the boxes into ControlState, which is where
            // FindItems reads them.
            SaveState();
        }
        #endregion

        #region CustomTemplates

        private class CriteriaBoxTemplate : System.Web.UI.ITemplate
        {
            /// <summary>
            /// Must be set before InstantiateIn runs, since the template writes the new controls
            /// into this owner's fields.
            /// </summary>
            public AccountSearch Owner;

            public void InstantiateIn(System.Web.UI.Control container)
            {
                //Create CriteriaBox
                Owner.m_nameTB = new TextBoxControlExt();
                // Every instantiation creates fresh controls and replaces any references the owner
                // held before.
                Owner.m_firstNameTB = new TextBoxControlExt();
                Owner.m_primaryIdTB = new TextBoxControl();
                Owner.m_secondaryIdTB = new TextBoxControl();
                Owner.m_surnameTB = new TextBoxControlExt();
                Owner.m_applications = new DropDownListControl();
                Owner.m_roles = new DropDownListControl();
                Owner.m_rolesPanel = new UpdatePanelControl();

                // The criteria form is a full-width table with three rows: application and role,
                // then first name and surname, then login.
                var searchPanel = new Table();
                searchPanel.Width = new Unit(100, UnitType.Percentage);
                searchPanel.Style[HtmlTextWriterStyle.TextAlign] = "left";
                searchPanel.Width = new Unit(100, UnitType.Percentage);
                searchPanel.CellSpacing = 2;
                searchPanel.CellPadding = 2;

                var searchPanelRowOne = new TableRow();
                var cell = new TableCell();
                cell.CssClass = Owner.LabelStyle;
                cell.Width = new Unit(15, UnitType.Percentage);
                var applicationLabel = new Label();
                applicationLabel.Width = new Unit(100, UnitType.Percentage);
                applicationLabel.Text = PolishResources.ApplicationName + ":";
                cell.Controls.Add(applicationLabel);
                searchPanelRowOne.Cells.Add(cell);
                
                var appsPanel = new UpdatePanelControl();
                Owner.m_applications.ID = "m_applications";
                Owner.m_applications.MaxOptionHeight = new Unit(250);
                Owner.m_applications.Width = new Unit(100, UnitType.Percentage);
                // Ties a change of application to the ChangeRoles client function that
                // RegisterChangeRolesScript emits.
                Owner.m_applications.OnChangeClient = "ChangeRoles";
                appsPanel.Width = new Unit(100, UnitType.Percentage);
                appsPanel.CssClass = Owner.DropDownStyle;
                appsPanel.Controls.Add(Owner.m_applications);
                cell = new TableCell();
                cell.CssClass = Owner.LabelStyle;
                cell.Controls.Add(appsPanel);
                searchPanelRowOne.Cells.Add(cell);
                cell = new TableCell();
                cell.CssClass = Owner.LabelStyle;
                cell.Width = new Unit(15, UnitType.Percentage);
                var roleLabel = new Label();
                roleLabel.Width = new Unit(100, UnitType.Percentage);
                roleLabel.Text = PolishResources.RoleName + ":";
                cell.Controls.Add(roleLabel);
                searchPanelRowOne.Cells.Add(cell);
                Owner.m_roles.ID = "m_roles";
                Owner.m_roles.MaxOptionHeight = new Unit(250);
                Owner.m_roles.Width = new Unit(100, UnitType.Percentage);
                // The roles panel is kept in an owner field because RegisterChangeRolesScript
                // needs its ClientRefreshMethod.
                Owner.m_rolesPanel.Width = new Unit(98, UnitType.Percentage);
                Owner.m_rolesPanel.CssClass = Owner.DropDownStyle;
                Owner.m_rolesPanel.Controls.Add(Owner.m_roles);

                cell = new TableCell();
                cell.CssClass = Owner.LabelStyle;
                cell.Controls.Add(Owner.m_rolesPanel);
                searchPanelRowOne.Cells.Add(cell);

                searchPanel.Rows.Add(searchPanelRowOne);

                var searchPanelRowTwo = new TableRow();
                cell = new TableCell();
                cell.CssClass = Owner.LabelStyle;
                cell.Width = new Unit(15, UnitType.Percentage);
                var firstNameLabel = new Label();
                firstNameLabel.Width = new Unit(100, UnitType.Percentage);
                firstNameLabel.Text = PolishResources.FirstName + ":";
                cell.Controls.Add(firstNameLabel);
                searchPanelRowTwo.Cells.Add(cell);
                Owner.m_firstNameTB.ID = "m_firstNameTB";
                Owner.m_firstNameTB.Width = new Unit(100, UnitType.Percentage);
                Owner.m_firstNameTB.CssClass = Owner.TextBoxStyle;
                // Each of the three text criteria is limited to 30 characters on input.
                Owner.m_firstNameTB.MaxLength = 30;

                cell = new TableCell();
                cell.CssClass = Owner.LabelStyle;
                cell.Width = new Unit(35, UnitType.Percentage);
                cell.Controls.Add(Owner.m_firstNameTB);
                searchPanelRowTwo.Cells.Add(cell);

                cell = new TableCell();
                cell.CssClass = Owner.LabelStyle;
                cell.Width = new Unit(15, UnitType.Percentage);
                var surnameNameLabel = new Label();
                surnameNameLabel.Width = new Unit(100, UnitType.Percentage);
                surnameNameLabel.Text = PolishResources.Surname + ":";
                cell.Controls.Add(surnameNameLabel);
                searchPanelRowTwo.Cells.Add(cell);
                Owner.m_surnameTB.ID = "m_surnameTB";
                Owner.m_surnameTB.Width = new Unit(99, UnitType.Percentage);
                Owner.m_surnameTB.CssClass = Owner.TextBoxStyle;
                Owner.m_surnameTB.MaxLength = 30;

                cell = new TableCell();
                cell.CssClass = Owner.LabelStyle;
                cell.Width = new Unit(35, UnitType.Percentage);
                cell.Controls.Add(Owner.m_surnameTB);
                searchPanelRowTwo.Cells.Add(cell);
                searchPanel.Rows.Add(searchPanelRowTwo);

                var searchPanelRowFour = new TableRow();
                cell = new TableCell();
                cell.CssClass = Owner.LabelStyle;
                cell.Width = new Unit(15, UnitType.Percentage);
                var nameLabel = new Label();
                nameLabel.Width = new Unit(100, UnitType.Percentage);
                nameLabel.Text = PolishResources.Login + ":";
                cell.Controls.Add(nameLabel);
                searchPanelRowFour.Cells.Add(cell);
                Owner.m_nameTB.ID = "m_nameTB";
                Owner.m_nameTB.Width = new Unit(100, UnitType.Percentage);
                Owner.m_nameTB.CssClass = Owner.TextBoxStyle;
                Owner.m_nameTB.MaxLength = 30;


                cell = new TableCell();
                cell.CssClass = Owner.LabelStyle;
                cell.Width = new Unit(35, UnitType.Percentage);
                cell.Controls.Add(Owner.m_nameTB);
                searchPanelRowFour.Cells.Add(cell);
                
                searchPanel.Rows.Add(searchPanelRowFour);

                container.Controls.Add(searchPanel);
            }
        }

        private class SelectedItemToolbarTemplate : System.Web.UI.ITemplate
        {
            /// <summary>
            /// Must be set before InstantiateIn, which stores the button in the owner and binds its
            /// Click to the owner's handler.
            /// </summary>
            public AccountSearch Owner;

            public void InstantiateIn(System.Web.UI.Control container)
            {

                //Create ShowProfiles button
                Owner.m_showProfilesButton = new Button();
                Owner.m_showProfilesButton.ID = "m_showProfilesButton";
                Owner.m_showProfilesButton.Text = PolishResources.Next;
                Owner.m_showProfilesButton.CssClass = Owner.ButtonStyle;
                // A click runs ShowProfilesClick, which moves on only when a grid row is selected.
                Owner.m_showProfilesButton.Click += new EventHandler(Owner.ShowProfilesClick);
                container.Controls.Add(Owner.m_showProfilesButton);
            }
        }
        #endregion
    }
}
