/*
 * Provides the profile-selection step of a three-step wizard. It shows the account picked earlier,
 * lets the user filter profiles for that account by name, application and active dates, and passes
 * the chosen profile Id on to the next step. The account Id arrives as a navigation parameter on
 * first load and is kept in ViewState, and BindData fills the account labels from the account
 * service. Once SearchPanel validation passes, SaveState copies the criteria into a
 * StateItemProfile, and FindItems reads the criteria from there rather than from the text boxes.
 * ProfileToUnitNavigation chains the account, profile and unit steps into one navigator.
 */
using System;
using System.Data;
using System.Collections.Generic;

using System.Web.UI;
using System.Web.UI.WebControls;

using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;
using RentaRel.Identity.Provider.WebControls.Common;
using Vip.DomainModel.Events;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using ProfileToHierarchy.ServiceLayer.Interfaces;
using ProfileToHierarchy.ServiceLayer.DataTransfer;

namespace RentaRel.Identity.Provider.WebControls.ProfileToHierarchy
{   
    /// <summary>
    /// Search step for profiles. Its criteria, grid settings and account live in a StateItemProfile
    /// that LoadState and SaveState exchange with the surrounding state mechanism.
    /// </summary>
    public class ProfileSearch : ClaimDrivenControl, IControlState<StateItemProfile>
    {
        #region Fields

        protected   SearchPanel m_searchPanel;

        /// <summary>
        /// Backing field for ControlState. It is created lazily, so code reading ControlState never
        /// sees null.
        /// </summary>
        private StateItemProfile m_controlState;   

        private DatePickerControl m_activeFrom;
        private DatePickerControl m_activeTo;
        private TextBoxControlExt m_name;
        private TextBox m_application;

        /// <summary>
        /// This key is used twice: as the navigation parameter name read in InitControl, and as the
        /// ViewState key behind AccountId.
        /// </summary>
        private readonly string m_accountKey = "AccountId";

        private Panel m_infoPanel;
        private Label m_FirstName;

        private Label m_LastName;
        private Label m_PrimaryId;

        private Button m_next;
        private Button m_back;
        
        #endregion

        #region Properties

        /// <summary>
        /// Kept in ViewState so the account survives postbacks, because InitControl only reads the
        /// navigation parameter on the first request. The getter returns null when nothing is
        /// stored.
        /// </summary>
        public int? AccountId
        {
            get
            {
                if (ViewState[m_accountKey] == null)
                    return null;

                return (int?)ViewState[m_accountKey];
            }
            set
            {
                ViewState[m_accountKey] = value;
            }
        }
              

        public StateItemProfile ControlState
        {
            get
            {
                if (m_controlState == null)
                {
                    m_controlState = new StateItemProfile();
                }
                return m_controlState;
            }
            set
            {
                m_controlState = value;
            }
        }

        /// <summary>
        /// Resolved through ObjectBuilder on every access instead of being cached in a field.
        /// </summary>
        private static IProfileServices ProfileService
        {
            get
            {
                return Framework.ObjectBuilder.GetInstance<IProfileServices>();
            }
        }

        private static IAccountServices AccountService
        {
            get
            {
                return Framework.ObjectBuilder.GetInstance<IAccountServices>();
            }
        }

        /// <summary>
        /// Written through the claim modifier registered in OnInit. FindItems sends it to the
        /// service only when it is positive.
        /// </summary>
        public int ConstraintAccountId { get; set; }
        #endregion

        #region Ctor

        /// <summary>
        /// Message builders that add localized validation errors. They are attached to domain
        /// events only while ValidateDates runs.
        /// </summary>
        readonly Action DateToLessThanDateFrom;
        readonly Action DateToLessThan1900;
        readonly Action DateFromLessThan1900;
        public ProfileSearch()
        {
            DateToLessThanDateFrom = () => AddMessage("'" + Resources.PolishResources.DateTo + "' "
                        + Resources.PolishResources.HasToBeGraterThan
                        + " '" + Resources.PolishResources.DateFrom + "'.", VALIDATOR_TYPE.ERROR);

            DateToLessThan1900 = () => AddMessage("'" + Resources.PolishResources.DateTo + "' "
                        + Resources.PolishResources.HasToBeGraterThan
                        + " 1900-01-01.", VALIDATOR_TYPE.ERROR);

            DateFromLessThan1900 = () => AddMessage("'" + Resources.PolishResources.DateFrom + "' "
                        + Resources.PolishResources.HasToBeGraterThan
                        + " 1900-01-01.", VALIDATOR_TYPE.ERROR);
        }
        #endregion

        #region Overrides
        protected override void CreateChildControls()
        {
            // Clearing first keeps a repeated CreateChildControls call from adding a second copy
            // of every child.
            this.Controls.Clear();
            base.CreateChildControls();

            #region Info about selected account
            m_infoPanel = new Panel();
            m_infoPanel.ID = "m_infoPanel";
            m_infoPanel.Visible = true;
            m_infoPanel.Width = Unit.Percentage(100);
            m_infoPanel.Style[HtmlTextWriterStyle.TextAlign] = "left";

            var table = new Table();
            table.Style[HtmlTextWriterStyle.TextAlign] = "left";
            table.CellSpacing = 0;
            table.CellPadding = 0;
            table.CssClass = "CSS_InfoTable";
            TableRow row = new TableRow();
            TableCell cell = new TableCell();

            cell.CssClass = "CSS_LabelInfo";
            cell.Text = RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.Resources.PolishResources.LastName + ": ";
            row.Cells.Add(cell);
            cell = new TableCell();
            cell.CssClass = "CSS_TextInfo";
            m_LastName = new Label();
            m_LastName.ID = "m_LastName";
            cell.Controls.Add(m_LastName);
            row.Cells.Add(cell);

            cell = new TableCell();
            cell.CssClass = "CSS_LabelInfo";
            cell.Text = RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.Resources.PolishResources.FirstName + ": ";
            row.Cells.Add(cell);
            cell = new TableCell();
            cell.CssClass = "CSS_TextInfo";
            m_FirstName = new Label();
            m_FirstName.ID = "m_FirstName";
            cell.Controls.Add(m_FirstName);
            row.Cells.Add(cell);

            table.Rows.Add(row);

            row = new TableRow();

            cell = new TableCell();
            cell.CssClass = "CSS_LabelInfo";
            cell.Text = RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.Resources.PolishResources.PrimaryIdentificator + ": ";
            row.Cells.Add(cell);
            cell = new TableCell();
            cell.CssClass = "CSS_TextInfo";
            // Spans three columns so this two-cell row lines up with the four-cell row above it.
            cell.ColumnSpan = 3;
            m_PrimaryId = new Label();
            m_PrimaryId.ID = "m_PrimaryId";
            cell.Controls.Add(m_PrimaryId);
            row.Cells.Add(cell);

            table.Rows.Add(row);

            m_infoPanel.Controls.Add(table);
            Controls.Add(m_infoPanel);
            #endregion

            // The templates get Owner = this because they create m_name, m_application, the date
            // pickers and m_next and store them in this control's fields. FindItemsDelegate is the
            // data source the panel calls for each page of results.
            m_searchPanel = new SearchPanel
                                {
                                    ID = "m_searchPanel",
                                CriteriaBoxTemplate = new CriteriaBoxTemplate { Owner = this },
                                SelectedItemToolbarTemplate = new SelectedItemToolbarTemplate { Owner = this },
                                    SearchErrorDomainEvent = Vip.DomainModel.Events.DomainEvents.SearchError,
                                    FindItemsDelegate = FindItems,
                                    LabelClass = "CSS_Label",
                                    ButtonClass = "CSS_Button"
                                };

            m_searchPanel.ValidatingCriteria += m_searchPanel_ValidatingCriteria;
            // Once criteria pass validation, SaveState copies them into ControlState, which is
            // where FindItems reads them.
            m_searchPanel.ValidatedCriteria += m_searchPanel_ValidatedCriteria;

            Controls.Add(m_searchPanel);

            var grid = m_searchPanel.ResultGrid;
            // With Id as the data key, SelectedValues hold profile Ids, which m_next_Click
            // forwards as ProfileId.
            grid.DataKeyField = "Id";

            GridControlColumn col = new GridControlColumn();
            col.Sortable = true;
            col.Width = 300;
            // The DataField values must match the column names of the DataTable built by
            // GetDataTableProfiles.
            col.DataField = "ApplicationName";
            col.HeaderText = RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.Resources.PolishResources.Application;
            grid.Columns.Add(col);

            // Results are sorted by application name until the user picks another column or
            // LoadState restores a sort.
            grid.DefaultSortColumn = col.DataField;
            
            col = new GridControlColumn();
            col.Sortable = true;
            col.Width = 230;
            col.DataField = "Name";
            col.HeaderText = RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.Resources.PolishResources.ProfilName;
            grid.Columns.Add(col);

            col = new GridControlColumn();
            col.Sortable = true;
            col.Width = 150;
            col.DataField = "ActiveFrom";
            col.HeaderText = RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.Resources.PolishResources.DateFrom;
            grid.Columns.Add(col);

            col = new GridControlColumn();
            col.Sortable = true;
            col.Width = 140;
            col.DataField = "ActiveTo";
            col.HeaderText = RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.Resources.PolishResources.DateTo;
            grid.Columns.Add(col);

            m_back = new Button();
            m_back.ID = "m_back";
            m_back.Text = RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.Resources.PolishResources.Back;
            m_back.CssClass = "CSS_Button";
            m_back.Style["float"] = "right";
            m_back.Style[HtmlTextWriterStyle.MarginRight] = "4px";
            Controls.Add(m_back);
        }

        public override void InitControl(Framework.Web.Core.Navigation.QueryArgNavigation a_NavigationArg)
        {
            base.InitControl(a_NavigationArg);

            // On postbacks the account comes from ViewState. Only the first request reads the
            // navigation parameter.
            if (Page.IsPostBack)
            {
                return;
            }
            if (a_NavigationArg.Params.ContainsKey(m_accountKey))
            {
                int id;
                // A value that fails to parse stores null. For example, "42" gives 42 and "abc"
                // gives null. If the key is absent, the existing ViewState value is left as it is.
                AccountId = int.TryParse(a_NavigationArg.Params[m_accountKey], out id) ? new int?(id) : null;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // m_next is created only when the SearchPanel instantiates
            // SelectedItemToolbarTemplate, and m_back in CreateChildControls, so both must already
            // exist when OnInit runs.
            m_next.Click += m_next_Click;
            m_back.Click += m_back_Click;

            // Registers this control's ConstraintAccountId property, identified by ClientID, for
            // modification by a claim expression of type ClaimAccountUnitRestriction.
            ClaimDrivenModifier.AddControlToModify(ClientID, "ConstraintAccountId", new ClaimsDrivenModifierExpression("VIP_HUNT_LCL_EDT", ExpressionType.ClaimAccountUnitRestriction));
        }
        protected override void OnLoad(EventArgs e)
        {
            // BindData leaves the account labels empty if the page was reached without a
            // parseable AccountId.
            BindData();
            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Runs again after postback event handlers, so the labels reflect AccountId as it
            // stands after events such as LoadState have changed it.
            BindData();
        }
        
        protected override void LoadState()
        {
            base.LoadState();

            // The fields assigned below are created by CreateChildControls and the templates, so
            // they must exist before anything is restored.
            EnsureChildControls();

            m_name.Text = ControlState.Name;
            m_application.Text = ControlState.ApplicationName;
            m_activeFrom.SelectedDate = ControlState.ActiveFrom;
            m_activeTo.SelectedDate = ControlState.ActiveTo;
            // AccountId is overwritten from the saved state, which may be null and would leave the
            // account labels empty.
            AccountId = ControlState.Account;
            m_searchPanel.ResultPanelVisible = ControlState.ResultPanelVisible;

            
            var grid = m_searchPanel.ResultGrid;
            // true maps to "asc" and false to "desc". null keeps whatever sort order the grid
            // already has.
            grid.SortOrder = ControlState.IsSortingAscending.HasValue
                                 ? (ControlState.IsSortingAscending.Value ? "asc" : "desc")
                                 : grid.SortOrder;
            grid.SortName = ControlState.SortByField;

            if (!string.IsNullOrEmpty(ControlState.GridSelectedItem))
            {
                grid.SetSelectedValue(ControlState.GridSelectedItem);
            }

            // A stored value of zero or less leaves the grid's own page size and page in place.
            if (ControlState.RecordPerPage.HasValue)
                {
                    if (ControlState.RecordPerPage.Value > 0)
                    {
                        grid.RecordPerPage = ControlState.RecordPerPage;
                    }
                }
             if (ControlState.GridCurrentPage.HasValue)
             {
                 if (ControlState.GridCurrentPage.Value > 0)
                 {
                     grid.CurrentPage = ControlState.GridCurrentPage;
                 }
             }
        }

        protected override void SaveState()
        {
            base.SaveState();
            // Ensures the criteria controls exist before their values are read.
            EnsureChildControls();

            ControlState.Name = m_name.Text;
            ControlState.ApplicationName = m_application.Text;
            ControlState.ResultPanelVisible = m_searchPanel.ResultPanelVisible;
            ControlState.ActiveFrom = m_activeFrom.SelectedDate;
            ControlState.ActiveTo = m_activeTo.SelectedDate;
            ControlState.Account = AccountId;
            var grid = m_searchPanel.ResultGrid;
            ControlState.SortByField = grid.SortName;
            // A null SortOrder stores null. Any other value is compared case-insensitively with
            // "asc": "ASC" gives true, and "desc" or any other string gives false.
            ControlState.IsSortingAscending = grid.SortOrder == null ? null : (bool?)grid.SortOrder.Equals("asc", StringComparison.OrdinalIgnoreCase);
            ControlState.RecordPerPage = grid.RecordPerPage;

            // Only the first selected value is kept. An empty selection stores null, which
            // LoadState then skips.
            ControlState.GridSelectedItem = grid.SelectedValues.Count > 0 ? grid.SelectedValues[0] : null;
            ControlState.GridCurrentPage = grid.CurrentPage;
        }

        #endregion
        /// <summary>
        /// Fetches the account on every call, since it runs in both OnLoad and OnPreRender. It also
        /// writes the account Id into ControlState.Account, which FindItems passes to the profile
        /// service.
        /// </summary>
        private void BindData()
        {
            EnsureChildControls();

            if (AccountId == null)
                return;

            AccountDT account = AccountService.GetAccountById(AccountId.Value);
            ControlState.Account = account.Id;

            m_LastName.Text = account.Surname;
            m_FirstName.Text = account.FirstName;
            m_PrimaryId.Text = account.PrimaryId;
        }

        #region Events

        private void m_back_Click(object sender, EventArgs e)
        {
            MovePrev();
        }

        private void m_next_Click(object sender, EventArgs e)
        {
            // Without a selected row the click does nothing and the wizard stays on this step.
            if (m_searchPanel.IsRowSelected() == false)
                return;

            QueryArgNavigation arg = new QueryArgNavigation();
            arg.Key = "HierarchyUnit";
            arg.CommandName = "HierarchyUnit";
            // Forwards the first selected grid key, which is the profile Id because DataKeyField
            // is "Id".
            arg.Params.Add("ProfileId", m_searchPanel.ResultGrid.SelectedValues[0]);
            MoveNext(arg);
        }

        #region SearchPanel handling

        /// <summary>
        /// Returns null with a count of 0 when no account is set. Otherwise the criteria come from
        /// ControlState, filled by SaveState after validation, not from the live controls. A null
        /// ControlState.Account becomes -1. ConstraintAccountId is passed only when positive: 7
        /// gives 7, while 0 gives null. Paging and sorting arguments come from the SearchPanel, and
        /// a_allItemCount receives the service's total for the pager.
        /// </summary>
        private DataTable FindItems(int? a_firstIndex, int? a_maxCount, string a_sortedProperty, bool? a_sortAscending, out int a_allItemCount)
        {
            DataTable dt = null;
            a_allItemCount = 0;

            if (AccountId != null)
            {
                IEnumerable<ProfileDT> profiles = ProfileService.GetProfileByParameters(
                    ControlState.Name,
                    ControlState.Account == null ? -1 : ControlState.Account.Value,
                    ControlState.ApplicationName,
                    ControlState.ActiveFrom,
                    ControlState.ActiveTo,
                    ConstraintApplications,
                    ConstraintAccountId > 0 ? (int?)ConstraintAccountId : null,
                    a_firstIndex,
                    a_maxCount,
                    a_sortedProperty,
                    a_sortAscending,
                    out a_allItemCount);

                dt = ProfileService.GetDataTableProfiles(profiles);
            }

            return dt;
        }

        private void m_searchPanel_ValidatingCriteria(object sender, ValidatingCriteriaEventArgs e)
        {
            string name;
            // On failure, the out string holds the message shown by the panel, and the search is
            // cancelled before the dates are checked.
            if (!m_name.Validate(out name))
            {
                e.Cancel = true;
                e.Message = name;
                return;
            }
            // The three registrations are disposed as soon as ValidateDates returns. While they
            // are live, a matching date event raised during the check adds the corresponding error
            // message.
            using (Vip.DomainModel.Events.DomainEvents.DateFromLessThan1900.Register(DateFromLessThan1900))
            using (Vip.DomainModel.Events.DomainEvents.DateToLessThan1900.Register(DateToLessThan1900))
            using (Vip.DomainModel.Events.DomainEvents.DateToLessThanDateFrom.Register(DateToLessThanDateFrom))
            {
                e.Cancel = !ProfileService.ValidateDates(m_activeFrom.SelectedDate, m_activeTo.SelectedDate);
            }
        }

        private void m_searchPanel_ValidatedCriteria(object sender, EventArgs e)
        {
            // Without this call, FindItems would search with the previously saved criteria.
            SaveState();
        }

        #endregion SearchPanel handling

        #endregion Events
        #region Copm Template Classes
        /// <summary>
        /// Builds the criteria box as two rows of label and field pairs, with cell widths of 15,
        /// 35, 15 and 35 percent, totalling 100. Each input it creates is assigned straight to a
        /// field of Owner.
        /// </summary>
        private class CriteriaBoxTemplate : ITemplate
        {
            public ProfileSearch Owner;
            #region ITemplate Members

            public void InstantiateIn(Control container)
            {
                Table table = new Table
                {
                    Width = Unit.Percentage(100),
                    CellSpacing = 3,
                    CellPadding = 0
                };
                table.Style[HtmlTextWriterStyle.TextAlign] = "left";

                TableRow row = new TableRow();

                TableCell cell = new TableCell();
                cell.CssClass = "CSS_Label";
                cell.Width = Unit.Percentage(15);

                Label label = new Label();
                label.Text = RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.Resources.PolishResources.ProfilName + ":";
                cell.Controls.Add(label);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.CssClass = "CSS_Label";
                cell.Width = Unit.Percentage(35);

                Owner.m_name = new TextBoxControlExt();
                Owner.m_name.ID = "m_name";
                Owner.m_name.CssClass = "CSS_TextBox";
                Owner.m_name.Width = Unit.Percentage(98);
                cell.Controls.Add(Owner.m_name);
                row.Cells.Add(cell);      

                cell = new TableCell
                                {
                                    CssClass = "CSS_Label",
                                    Width = Unit.Percentage(15)
                                };

                label = new Label();
                label.Text = RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.Resources.PolishResources.Application + ":";
                cell.Controls.Add(label);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.CssClass = "CSS_Label";
                cell.Width = Unit.Percentage(35);

                Owner.m_application = new TextBox();
                Owner.m_application.ID = "m_application";
                Owner.m_application.CssClass = "CSS_TextBox";
                Owner.m_application.Width = Unit.Percentage(98);
                cell.Controls.Add(Owner.m_application);
                row.Cells.Add(cell);

                table.Rows.Add(row);

                row = new TableRow();

                cell = new TableCell();
                cell.CssClass = "CSS_Label";
                cell.Width = Unit.Percentage(15);

                label = new Label();
                label.Text = RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.Resources.PolishResources.DateFrom + ":";
                cell.Controls.Add(label);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.CssClass = "CSS_Label";
                cell.Width = Unit.Percentage(35);

                // Both date pickers start empty, so an unset date is sent to the service as null.
                Owner.m_activeFrom = new DatePickerControl
                                        {
                                            DisplayMode = Framework.Web.Core.WebControls.DatePickerDisplayModes.Controls,
                                            SelectedDate = null
                                        };
                Owner.m_activeFrom.ID = "m_activeFrom";
                Owner.m_activeFrom.CssClass = "CSS_TextBox";
                cell.Controls.Add(Owner.m_activeFrom);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.CssClass = "CSS_Label";
                cell.Width = Unit.Percentage(15);

                label = new Label();
                label.Text = RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.Resources.PolishResources.DateTo + ":";
                cell.Controls.Add(label);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.CssClass = "CSS_Label";
                cell.Width = Unit.Percentage(35);

                Owner.m_activeTo = new DatePickerControl
                                        {
                                            DisplayMode = Framework.Web.Core.WebControls.DatePickerDisplayModes.Controls,
                                            SelectedDate = null
                                        };
                Owner.m_activeTo.ID = "m_activeTo";
                Owner.m_activeTo.CssClass = "CSS_TextBox";
                cell.Controls.Add(Owner.m_activeTo);
                row.Cells.Add(cell);

                table.Rows.Add(row);

                container.Controls.Add(table);
            }
            #endregion
        }

        private class SelectedItemToolbarTemplate : ITemplate
        {
            /// <summary>
            /// Owner must be set before InstantiateIn runs, because the button is stored into
            /// Owner.m_next.
            /// </summary>
            public ProfileSearch Owner;

            #region ITemplate Members

            public void InstantiateIn(Control container)
            {
                Owner.m_next = new Button();
                Owner.m_next.ID = "m_next";
                Owner.m_next.Text = RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.Resources.PolishResources.Choose;
                Owner.m_next.CssClass = "CSS_Button";
                container.Controls.Add(Owner.m_next);

            }
            #endregion
        }

        #endregion
    }

    #region Navigation

    /// <summary>
    /// Hosts the wizard navigator in a single-row table. Its steps are account search, then profile
    /// search, then unit choice, in the order they are added.
    /// </summary>
    public class ProfileToUnitNavigation : CompositeControl, RentaRel.Framework.Web.Core.IPageNavigator
    {
        protected RentaRel.Framework.Web.Navigation.QueryNavigator.ControlNavigator _navigator;

        public ProfileToUnitNavigation()
            : base()
        {
            _navigator = new RentaRel.Framework.Web.Navigation.QueryNavigator.ControlNavigator();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Table mainTable;

            mainTable = new Table();
            mainTable.Width = Width;
            mainTable.CellSpacing = 0;
            mainTable.CellPadding = 0;
            TableRow mainRow = new TableRow();
            TableCell mainLeftCell = new TableCell();
            // The navigator sits in a left cell that takes 30 percent of the table's width, which
            // is copied from this control's Width.
            mainLeftCell.Width = new Unit(30, UnitType.Percentage);
            mainLeftCell.Controls.Add(_navigator);

            RentaRel.Identity.Provider.WebControls.Common.VipNavigateControl<AccountSearch> step1 = new RentaRel.Identity.Provider.WebControls.Common.VipNavigateControl<AccountSearch>(
                RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.Resources.PolishResources.AccountListNavigator);
            RentaRel.Identity.Provider.WebControls.Common.VipNavigateControl<ProfileSearch> step2 = new RentaRel.Identity.Provider.WebControls.Common.VipNavigateControl<ProfileSearch>(
                RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.Resources.PolishResources.ProfileListNavigator);
            _navigator.NavigateControls.Add(step1);
            _navigator.NavigateControls.Add(step2);
            // This flag is set after the first two steps and before the third is added.
            _navigator.RemoveDataFromPrevPages = true;
            
            RentaRel.Identity.Provider.WebControls.Common.VipNavigateControl<HierarchyUnit> step3 = new RentaRel.Identity.Provider.WebControls.Common.VipNavigateControl<HierarchyUnit>(
                RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.Resources.PolishResources.UnitChoiceNavigator);
            
            _navigator.NavigateControls.Add(step3);

            mainRow.Cells.Add(mainLeftCell);
            mainTable.Rows.Add(mainRow);
            Controls.Add(mainTable);
        }

        /// <summary>
        /// Exposes the navigator through IPageNavigator so the hosting page can drive step changes.
        /// </summary>
        public RentaRel.Framework.Web.Core.Navigation.INavigator Navigator
        {
            get { return _navigator; }
        }
    }
    #endregion
}
