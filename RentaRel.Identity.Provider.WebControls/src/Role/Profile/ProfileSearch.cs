/*
 * A profile search screen for one account: a criteria box filters by application, role, profile
 * name and profile type, and a search panel pages results through FindItems into a grid whose rows
 * lead to the profile details screen. Navigation arguments set AccountId and Editable on the first
 * request only, and both are kept in view state. OnInit builds the child controls, and the
 * template classes fill the owner's dropdown, text box, panel and button fields, so those fields
 * are set only after EnsureChildControls. Criteria and grid position pass through ControlState:
 * SaveState copies them in once the criteria validate, and LoadState copies them back to the
 * controls. Each prerender refills the dropdowns, registers the ChangeRoles script and decides
 * which buttons show.
 */
using System;
using System.Data;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Role.ServiceLayer;
using Role.ServiceLayer.Interfaces;
using RentaRel.Framework;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Framework.Web.WebControls;
using Vip.DomainModel.Events;
using Vip.DomainModel.Role;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.Role.Utils;

namespace RentaRel.Identity.Provider.WebControls.Role.Profile
{
    public class ProfileSearch : ClaimDrivenControl, IControlState<ProfileStateItem>
    {
        /// <summary>
        /// Value of the All entry in each dropdown; FindItems turns it into a null filter, and
        /// NewButtonClick passes it as the profile id when a new profile is opened.
        /// </summary>
        private const string DROPDOWN_DEFAULT_VAL = "-1";
        /// <summary>
        /// Backing field for ControlState, created with defaults on first read when nothing has
        /// been assigned.
        /// </summary>
        private ProfileStateItem m_controlState;
        protected SearchPanel m_searchPanel;
        protected Button m_newButton;
        protected Button m_editButton;
        protected DropDownListControl m_applications;
        protected DropDownListControl m_profileType;
        protected DropDownListControl m_roles;
        protected TextBoxControlExt m_profileNameTb;
        protected UpdatePanelControl m_rolesPanel;
        protected Button m_showButton;
        protected Button m_ReturnButton;
                                
        public int AccountId
        {
            get
            {
                // Without a stored value the account id reads as -1, the same value InitControl
                // stores when the Id argument is missing or not an integer.
                if ( ViewState["AccountId"] == null )
                {
                    return -1;
                }
                return (int)ViewState["AccountId"];
            }
            set
            {
                ViewState["AccountId"] = value;
            }
        }

        /// <summary>
        /// Both accessors resolve IAppServices through ObjectBuilder on every read; only AppService
        /// is public.
        /// </summary>
        public static IAppServices AppService => ObjectBuilder.GetInstance<IAppServices>();
        private static IAppServices AppServices => ObjectBuilder.GetInstance<IAppServices>();

        public string ButtonStyle { get; set; }

        public ProfileStateItem ControlState
        {
            get
            {
                // Defaults show the result panel and select All in the application and role lists,
                // so a first search without stored state filters by neither; SelectedProfType
                // stays null.
                if ( m_controlState == null )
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

        public bool Editable
        {
            get
            {
                // Reads false until a value has been stored, so the screen is read-only by
                // default.
                return ViewState["Editable"] != null && (bool)ViewState["Editable"];
            }
            set
            {
                ViewState["Editable"] = value;
            }
        }

        public string LabelStyle { get; set; }
        private static IProfileServices ProfileServices => ObjectBuilder.GetInstance<IProfileServices>();
        private static IRoleServices RoleServices => ObjectBuilder.GetInstance<IRoleServices>();
        public string TextBoxStyle { get; set; }
        /// <summary>
        /// OnInit registers this property with the claim-driven modifier; FindItems passes it as an
        /// account restriction only when it is above zero.
        /// </summary>
        public int ConstraintAccountId { get; set; }

        /// <summary>
        /// Style classes get defaults here so the templates and CreateChildControls can read them;
        /// the return button is created here so it exists before CreateChildControls adds it and
        /// OnInit attaches its Click handler.
        /// </summary>
        public ProfileSearch()
        {
            LabelStyle = "CSS_Label";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";
            m_ReturnButton = new Button();
        }

        protected override void CreateChildControls()
        {
            // Clearing first lets the tree be rebuilt without leftover children; the return button
            // made in the constructor is added again at the end.
            Controls.Clear();
            base.CreateChildControls();

            // The roles list sits in an update panel and is refreshed through partial rendering,
            // which needs a ScriptManager on the page; a page may hold only one.
            if ( Page == null || ScriptManager.GetCurrent(Page) == null )
            {
                Controls.Add(new ScriptManager
                             {
                                     ID = "m_scriptManager"
                             });
            }

            // The three templates receive this control as Owner and assign its criteria and
            // toolbar fields when instantiated; FindItemsDelegate is how the panel asks for each
            // page of results.
            m_searchPanel = new SearchPanel
                            {
                                    ID = "m_searchPanel",
                                    CriteriaBoxTemplate = new CriteriaBoxTemplate { Owner = this },
                                    GeneralToolbarTemplate = new GeneralToolbarTemplate { Owner = this },
                                    SelectedItemToolbarTemplate = new SelectedItemToolbarTemplate { Owner = this },
                                    SearchErrorDomainEvent = DomainEvents.SearchError,
                                    FindItemsDelegate = FindItems,
                                    LabelClass = LabelStyle,
                                    ButtonClass = ButtonStyle
                            };
            // Validating can cancel the search when the name text fails validation; Validated
            // saves the criteria into ControlState, which FindItems then reads for the application
            // and role ids.
            m_searchPanel.ValidatingCriteria += m_searchPanel_ValidatingCriteria;
            m_searchPanel.ValidatedCriteria += m_searchPanel_ValidatedCriteria;
            
            Controls.Add(m_searchPanel);

            // Rows are keyed by Id, so SelectedValues hold profile ids that the show and edit
            // handlers pass on; Name is the default sort column.
            var grid = m_searchPanel.ResultGrid;
            grid.DataKeyField = "Id";
            
            GridControlColumn col = new GridControlColumn { Sortable = true, Width = 180, DataField = "Name", HeaderText = Resources.PolishResources.ProfileName };
            grid.Columns.Add(col);
            grid.DefaultSortColumn = col.DataField;

            // The application name is read through a nested DataField path, and this column cannot
            // be sorted.
            col = new GridControlColumn
                  {
                          Sortable = false,
                          Width = 250,
                          DataField = "Application.Name",
                          HeaderText = Resources.PolishResources.ApplicationName
                  };
            grid.Columns.Add(col);

            col = new GridControlColumn {Width = 200, Sortable = true, DataField = "ActiveFrom", HeaderText = Resources.PolishResources.ActiveFrom};
            grid.Columns.Add(col);

            col = new GridControlColumn {Width = 200, Sortable = true, DataField = "ActiveTo", HeaderText = Resources.PolishResources.ActiveTo};
            grid.Columns.Add(col);

            // The return button floats right with a small margin and is added after the search
            // panel.
            m_ReturnButton.ID = "m_returnButton";
            m_ReturnButton.Text = Resources.PolishResources.Return;
            m_ReturnButton.CssClass = ButtonStyle;
            m_ReturnButton.Style["float"] = "right";
            m_ReturnButton.Style[HtmlTextWriterStyle.MarginRight] = "4px";
            this.Controls.Add(m_ReturnButton);
        }

        /// <summary>
        /// Navigation arguments are read only on the first request; on postbacks AccountId and
        /// Editable keep their view-state values.
        /// </summary>
        public override void InitControl(QueryArgNavigation navigationArg)
        {
            base.InitControl(navigationArg);
            if (Page.IsPostBack)
            {
                return;
            }

            bool editable;
            // A missing or invalid Editable value leaves editable false, giving a read-only
            // screen.
            bool.TryParse(navigationArg.Params["Editable"], out editable);
            int id;
            // A missing or non-numeric Id stores -1 as the account id.
            if (!int.TryParse(navigationArg.Params["Id"], out id))
            {
                id = -1;
            }

            AccountId = id;
            Editable = editable;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Building the child controls here makes the templated fields and the return button
            // exist before handlers are attached and state is loaded.
            EnsureChildControls();

            m_ReturnButton.Click += ReturnButtonClick;

            // Registers this control's ConstraintAccountId property, by client id, with the
            // claim-driven modifier under the given claim expression.
            var modifier = new ClaimsDrivenModifierExpression("VIP_HUNT_LCL_EDT", ExpressionType.ClaimAccountUnitRestriction);
            this.ClaimDrivenModifier.AddControlToModify(this.ClientID, "ConstraintAccountId", modifier);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Dropdowns are filled in prerender, after postback events, so the roles list reflects
            // the application selected on this request.
            BindData();
            RegisterChangeRolesScript();
            // Runs before the visibility block below, which may hide the new button but never
            // shows it, so a hide from the account check stays in effect.
            CheckAccountWithApplication();

            // The show button is hidden on an editable screen, so from the selected-row toolbar only
            // edit can be used. On a read-only screen only show is offered, and new is hidden.
            m_showButton.Visible = !Editable;
            m_editButton.Visible = Editable;
            if ( !Editable )
            {
                m_newButton.Visible = false;
            }
        }

        /// <summary>
        /// Restores the criteria controls and grid from ControlState; EnsureChildControls
        /// guarantees the fields set by the templates are not null.
        /// </summary>
        protected override void LoadState()
        {
            base.LoadState();
            this.EnsureChildControls();

            m_profileNameTb.Text = ControlState.Name;
            m_profileType.SelectedValue = ControlState.SelectedProfType;
            m_applications.SelectedValue = ControlState.SelectedAppId;
            m_roles.SelectedValue = ControlState.SelectedRoleId;
            
            m_searchPanel.ResultPanelVisible = ControlState.ResultPanelVisible;
            var grid = m_searchPanel.ResultGrid;
            // Example: true gives "asc", false gives "desc", and null keeps the grid's current
            // order.
            grid.SortOrder = ControlState.IsSortingAscending.HasValue ? ControlState.IsSortingAscending.Value ? "asc" : "desc" : grid.SortOrder;
            grid.SortName = ControlState.SortByField;
            // The selection is restored only when an item was saved.
            if ( !string.IsNullOrEmpty(ControlState.GridSelectedItem) )
            {
                grid.SetSelectedValue(ControlState.GridSelectedItem);
            }
            // Page size and current page are restored only when stored and above zero, so a saved
            // 0 or null keeps the grid's own value.
            if (ControlState.RecordPerPage.HasValue)
            {
                if (ControlState.RecordPerPage.Value > 0)
                {
                    grid.RecordPerPage = ControlState.RecordPerPage;
                }
            }
            if (ControlState.CurrentPageList.HasValue)
            {
                if (ControlState.CurrentPageList.Value > 0)
                {
                    grid.CurrentPage = ControlState.CurrentPageList;
                }
            }
        }

        /// <summary>
        /// Mirror of LoadState: copies the control values and grid position into ControlState.
        /// </summary>
        protected override void SaveState()
        {
            base.SaveState();
            this.EnsureChildControls();

            ControlState.Name = m_profileNameTb.Text;
            ControlState.SelectedProfType = m_profileType.SelectedValue;
            ControlState.SelectedAppId = m_applications.SelectedValue;
            ControlState.SelectedRoleId = m_roles.SelectedValue;

            ControlState.ResultPanelVisible = m_searchPanel.ResultPanelVisible;
            var grid = m_searchPanel.ResultGrid;
            ControlState.SortByField = grid.SortName;
            // The comparison ignores case: "ASC" becomes true, "desc" or any other text false, and
            // a null order null.
            ControlState.IsSortingAscending = grid.SortOrder == null ? (bool?) null : grid.SortOrder.Equals("asc",StringComparison.OrdinalIgnoreCase);
            ControlState.RecordPerPage = grid.RecordPerPage;
            // Only the first selected key is kept; with no selection null is stored, which
            // LoadState skips.
            ControlState.GridSelectedItem = grid.SelectedValues.Count > 0 ? grid.SelectedValues[0] : null;
            ControlState.CurrentPageList = grid.CurrentPage;
        }

        /// <summary>
        /// Runs on every prerender; applications are filled first because the roles list reads the
        /// application selection.
        /// </summary>
        private void BindData()
        {
            FillAppliactionsList();
            FillRolesList();
            FillProfTypesList();
        }

        private void FillAppliactionsList()
        {
            m_applications.AddOptionDefault(DROPDOWN_DEFAULT_VAL, Resources.PolishResources.All);
            
            int noUsed;
            // Applications are looked up for the current account and ConstraintApplications; the
            // total count from the out parameter is not used here.
            var apps = AppServices.Find(null, AccountId, ConstraintApplications, null, null, null, null, out noUsed);
            foreach ( var a in apps)
            {
                m_applications.AddOption(a.Id.ToString(), a.Name);
            }
        }

        /// <summary>
        /// Options use the enum member names as values, which FindItems parses back with
        /// Enum.Parse, and their texts come from CommonConsts.ProfileTyp2PolishNames keyed by those
        /// names.
        /// </summary>
        private void FillProfTypesList()
        {
            m_profileType.AddOptionDefault(DROPDOWN_DEFAULT_VAL, Resources.PolishResources.All);
            foreach ( var t in Enum.GetNames(typeof(ProfileType)))
            {
                m_profileType.AddOption(t, CommonConsts.ProfileTyp2PolishNames[t]);
            }
        }

        /// <summary>
        /// Roles are loaded only for a concrete application; with All or no selection the list
        /// holds only the All entry.
        /// </summary>
        private void FillRolesList()
        {
            m_roles.AddOptionDefault(DROPDOWN_DEFAULT_VAL, Resources.PolishResources.All);
            if ( !string.IsNullOrEmpty(m_applications.SelectedValue) && m_applications.SelectedValue != DROPDOWN_DEFAULT_VAL )
            {
                int noUsed;
                // Example: application value "12" loads the roles active in application 12.
                var roles = RoleServices.GetActivedInApplication(Convert.ToInt32(m_applications.SelectedValue),null,null,null,null, out noUsed);
                foreach (var r in roles)
                {
                    m_roles.AddOption(r.Id.ToString(), r.Name);
                }
            }
        }

        /// <summary>
        /// Emits a page-level ChangeRoles function that calls the roles panel's client refresh
        /// method; the applications dropdown names ChangeRoles as its client change handler, so
        /// picking an application refreshes the roles panel and FillRolesList runs against the new
        /// selection.
        /// </summary>
        private void RegisterChangeRolesScript()
        {
            var sb = new StringBuilder();
            sb.Append("<script>");
            sb.Append("function ChangeRoles()");
            sb.Append("{");
            sb.AppendFormat("{0};", m_rolesPanel.ClientRefreshMethod);
            sb.Append("}");
            sb.Append("</script>");
            if ( !Page.ClientScript.IsClientScriptBlockRegistered("ChangeRoles") )
            {
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "ChangeRoles", sb.ToString());
            }
        }

        /// <summary>
        /// Queries the account's applications only for the out count; when it is zero or less a
        /// failure message is added and the new button hidden.
        /// </summary>
        private void CheckAccountWithApplication()
        {
            int noUsed;
            AppService.Find(null, AccountId, null, null, null, null, null, out noUsed);
            if ( noUsed <= 0 )
            {
                AddMessage(Resources.PolishResources.AccountWithoutApp , VALIDATOR_TYPE.FAIL);
                m_newButton.Visible = false;
            }
        }

        private void EditButtonClick(object sender, EventArgs e)
        {
            // Nothing happens without a selected row; otherwise the first selected profile id, the
            // account id and Editable true go to the ProfileDetails screen.
            if ( m_searchPanel.IsRowSelected() )
            {
                QueryArgNavigation arg = new QueryArgNavigation
                                         {
                                                 Key = "ProfileDetails",
                                                 CommandName = "ProfileDetails"
                                         };
                arg.Params.Add("ProfileId", m_searchPanel.ResultGrid.SelectedValues[0]);
                arg.Params.Add("AccountId", AccountId.ToString());
                arg.Params.Add("Editable", "true");
                MoveNext(arg);
            }
        }

        private void ReturnButtonClick(object sender, EventArgs e)
        {
            MovePrev(new QueryArgNavigation());
        }

        /// <summary>
        /// Opens ProfileDetails in edit mode with the -1 sentinel as profile id, needing no
        /// selected row.
        /// </summary>
        private void NewButtonClick(object sender, EventArgs e)
        {
            QueryArgNavigation arg = new QueryArgNavigation
                                     {
                                             Key = "ProfileDetails",
                                             CommandName = "ProfileDetails"
                                     };
            arg.Params.Add("ProfileId", DROPDOWN_DEFAULT_VAL);
            arg.Params.Add("AccountId", AccountId.ToString());
            arg.Params.Add("Editable", "true");
            MoveNext(arg);
        }

        private void ShowButtonClick(object sender, EventArgs e)
        {
            // Same as edit, but Editable false opens the selected profile read-only.
            if ( m_searchPanel.IsRowSelected() )
            {
                QueryArgNavigation arg = new QueryArgNavigation
                                         {
                                                 Key = "ProfileDetails",
                                                 CommandName = "ProfileDetails"
                                         };
                arg.Params.Add("ProfileId", m_searchPanel.ResultGrid.SelectedValues[0]);
                arg.Params.Add("AccountId", AccountId.ToString());
                arg.Params.Add("Editable", "false");
                MoveNext(arg);
            }
        }

        /// <summary>
        /// Called by the search panel for each page: first index, page size and sort come from the
        /// panel, the application and role ids from ControlState as saved after validation, while
        /// profile type and name are read straight from the controls. Returns the page as a
        /// DataTable and the total match count through allItemCount.
        /// </summary>
        private DataTable FindItems(int? firstIndex, int? maxCount, string sortedProperty, bool? sortAscending, out int allItemCount)
        {
            int appId = Convert.ToInt32(ControlState.SelectedAppId);
            int roleId = Convert.ToInt32(ControlState.SelectedRoleId);
            int defValue = Convert.ToInt32(DROPDOWN_DEFAULT_VAL);

            // Example: "-1" becomes null, meaning no filter, while "7" filters by application 7.
            int? searchAppId = appId != defValue ? appId : (int?)null;
            int? searchRoleId = roleId != defValue ? roleId : (int?)null;
            // An empty or All type gives null; otherwise the selected value, an enum member name,
            // is parsed back into that ProfileType member.
            ProfileType? profileType = m_profileType.SelectedValue == DROPDOWN_DEFAULT_VAL || string.IsNullOrEmpty(m_profileType.SelectedValue) ? (ProfileType?)null : (ProfileType)Enum.Parse(typeof(ProfileType), m_profileType.SelectedValue);
            string name = m_profileNameTb.Text;

            // Results are bounded by AccountId and ConstraintApplications; ConstraintAccountId is
            // passed only when positive, so 0 sends null.
            var profiles = ProfileServices.Find(searchAppId, searchRoleId, AccountId, name, profileType, null, null, ConstraintApplications, ConstraintAccountId <= 0 ? null : (int?) ConstraintAccountId, firstIndex,
                                sortedProperty, sortAscending, maxCount, out allItemCount);
            return ProfileServices.GetDataTable(profiles);
        }

        /// <summary>
        /// Cancels the search and supplies the message when the profile name text box reports
        /// invalid input.
        /// </summary>
        private void m_searchPanel_ValidatingCriteria(object sender, ValidatingCriteriaEventArgs e)
        {
            string errMessage;
            e.Cancel = !m_profileNameTb.Validate(out errMessage);
            e.Message = errMessage;
        }

        /// <summary>
        /// Saving here means FindItems, which reads ControlState, sees the criteria that just
        /// passed validation.
        /// </summary>
        private void m_searchPanel_ValidatedCriteria(object sender, EventArgs e)
        {
            SaveState();
        }
        /// <summary>
        /// Builds a two-row, four-column criteria table, labels at 15% and fields at 35%, and
        /// creates the owner's criteria fields; the roles dropdown sits in m_rolesPanel, the panel
        /// the ChangeRoles script refreshes.
        /// </summary>
        private class CriteriaBoxTemplate : ITemplate
        {
            public ProfileSearch Owner;
			
            public void InstantiateIn(Control container)
            {
                Owner.m_applications = new DropDownListControl();
                Owner.m_roles = new DropDownListControl();

                Owner.m_profileType = new DropDownListControl();
                Owner.m_rolesPanel = new UpdatePanelControl();
                Owner.m_profileNameTb = new TextBoxControlExt();

                Table t = new Table();
                t.Width = new Unit(100, UnitType.Percentage);
                t.Style[HtmlTextWriterStyle.TextAlign] = "left";
                t.Width = new Unit(100, UnitType.Percentage);
                t.CellSpacing = 2;
                t.CellPadding = 2;

                TableRow row = new TableRow();
                TableCell cell = new TableCell();
                cell.CssClass = Owner.LabelStyle;
                cell.Width = new Unit(15, UnitType.Percentage);

                Label lbl = new Label();
                lbl.Width = new Unit(100, UnitType.Percentage);
                lbl.Text = Resources.PolishResources.ApplicationName + ":";
                cell.Controls.Add(lbl);
                row.Cells.Add(cell);

                // The applications dropdown gets its own update panel, separate from the roles
                // panel.
                UpdatePanelControl tmpUpdPanel = new UpdatePanelControl();
                tmpUpdPanel.Width = new Unit(100, UnitType.Percentage);
                tmpUpdPanel.Controls.Add(Owner.m_applications);
                Owner.m_applications.ID = "m_applications";
                // Changing the application calls the ChangeRoles script registered in prerender.
                Owner.m_applications.OnChangeClient = "ChangeRoles";
                Owner.m_applications.Width = new Unit(100, UnitType.Percentage);
                Owner.m_applications.MaxOptionHeight = 250;

                cell = new TableCell();
                cell.CssClass = Owner.LabelStyle;
                cell.Width = new Unit(35, UnitType.Percentage);
                cell.Controls.Add(tmpUpdPanel);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.CssClass = Owner.LabelStyle;
                cell.Width = new Unit(15, UnitType.Percentage);
                lbl = new Label();
                lbl.Width = new Unit(100, UnitType.Percentage);
                lbl.Text = Resources.PolishResources.RoleName + ":";
                cell.Controls.Add(lbl);
                row.Cells.Add(cell);

                Owner.m_roles.ID = "m_roles";
                Owner.m_roles.Width = new Unit(100, UnitType.Percentage);
                Owner.m_roles.MaxOptionHeight = 250;
                Owner.m_rolesPanel.Controls.Add(Owner.m_roles);
                cell = new TableCell();
                cell.CssClass = Owner.LabelStyle;
                cell.Controls.Add(Owner.m_rolesPanel);
                row.Cells.Add(cell);

                t.Rows.Add(row);
                row = new TableRow();

                cell = new TableCell();
                cell.CssClass = Owner.LabelStyle;
                cell.Width = new Unit(15, UnitType.Percentage);
                lbl = new Label();
                lbl.Width = new Unit(100, UnitType.Percentage);
                lbl.Text = Resources.PolishResources.ProfileName + ":";
                cell.Controls.Add(lbl);
                row.Cells.Add(cell);

                Owner.m_profileNameTb.ID = "m_profileNameTb";
                Owner.m_profileNameTb.Width = new Unit(98, UnitType.Percentage);
                Owner.m_profileNameTb.CssClass = Owner.TextBoxStyle;
                // Names longer than 50 characters cannot be typed into the box.
                Owner.m_profileNameTb.MaxLength = 50;
                cell = new TableCell();
                cell.CssClass = Owner.LabelStyle;
                cell.Width = new Unit(35, UnitType.Percentage);
                cell.Controls.Add(Owner.m_profileNameTb);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.CssClass = Owner.LabelStyle;
                cell.Width = new Unit(15, UnitType.Percentage);
                lbl = new Label();
                lbl.Width = new Unit(100, UnitType.Percentage);
                lbl.Text = Resources.PolishResources.ProfileType + ":";
                cell.Controls.Add(lbl);
                row.Cells.Add(cell);

                Owner.m_profileType.ID = "m_profileType";
                Owner.m_profileType.MaxOptionHeight = 250;
                Owner.m_profileType.Width = new Unit(100, UnitType.Percentage);
                cell = new TableCell();
                cell.CssClass = Owner.LabelStyle;
                cell.Width = new Unit(35, UnitType.Percentage);
                cell.Controls.Add(Owner.m_profileType);
                row.Cells.Add(cell);

                t.Rows.Add(row);
                container.Controls.Add(t);
            }
        }
         
        /// <summary>
        /// General toolbar with only the new button, which OnPreRender hides on read-only screens
        /// or for accounts without applications.
        /// </summary>
        private class GeneralToolbarTemplate : ITemplate
        {
            public ProfileSearch Owner;

            public void InstantiateIn(Control container)
            {
                Owner.m_newButton = new Button();
                Owner.m_newButton.ID = "m_newButton";
                Owner.m_newButton.Text = Resources.PolishResources.New;
                Owner.m_newButton.CssClass = Owner.ButtonStyle;
                Owner.m_newButton.Click += Owner.NewButtonClick;
                container.Controls.Add(Owner.m_newButton);
            }
        }
        
        /// <summary>
        /// Both buttons are created here and both act on the grid's first selected value; their
        /// visibility is set in OnPreRender.
        /// </summary>
        private class SelectedItemToolbarTemplate : ITemplate
        {
            public ProfileSearch Owner;

            public void InstantiateIn(Control container)
            {
                Owner.m_showButton = new Button();
                Owner.m_showButton.ID = "m_showButton";
                Owner.m_showButton.Text = Resources.PolishResources.Show;
                Owner.m_showButton.CssClass = Owner.ButtonStyle;
                Owner.m_showButton.Click += Owner.ShowButtonClick;
                container.Controls.Add(Owner.m_showButton);

                Owner.m_editButton = new Button();
                Owner.m_editButton.ID = "m_editButton";
                Owner.m_editButton.Text = Resources.PolishResources.Edit;
                Owner.m_editButton.CssClass = Owner.ButtonStyle;
                Owner.m_editButton.Click += Owner.EditButtonClick;
                container.Controls.Add(Owner.m_editButton);
            }
        }
    }
}
