/*
 * An account search web control built on a search panel. The user enters first name, last name,
 * primary id and secondary id. The panel validates these criteria, after which they are copied
 * into the state object. A paging and sorting callback passes that state to the account service
 * and turns the result into a DataTable for the grid. The choose button navigates onward with the
 * selected account's id. LoadState and SaveState carry the criteria, the result panel's visibility
 * and the grid's sort, page size, page and selection between requests. A claims modifier
 * registered at init can set ConstraintAccountId, which narrows the search.
 */
using RentaRel.Framework;
using System;
using System.Data;
using System.Security.Cryptography;
using System.Data.SqlTypes;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.Resources;
using Vip.DomainModel.Events;

using System.Web.UI;
using System.Web.UI.WebControls;
using ProfileToHierarchy.ServiceLayer.Interfaces;
using ProfileToHierarchy.ServiceLayer.DataTransfer;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Identity.Provider.WebControls.Common;

namespace RentaRel.Identity.Provider.WebControls.ProfileToHierarchy
{
    /// <summary>
    /// Builds its child controls in code and keeps its criteria and grid settings in a
    /// StateItemAccount, which is exposed through IControlState.
    /// </summary>
    public class AccountSearch : ClaimDrivenControl, IControlState<StateItemAccount>
    {

        #region Declaration

        /// <summary>
        /// Backing field for ControlState; read it through the property, which creates it on first
        /// use.
        /// </summary>
        StateItemAccount m_controlState;
        protected SearchPanel m_searchPanel;
        /// <summary>
        /// These input and button fields are assigned inside the templates' InstantiateIn methods,
        /// not in CreateChildControls, so they stay null until the panel has instantiated its
        /// templates.
        /// </summary>
        TextBoxControlExt m_firstName;
        TextBoxControlExt m_lastName;
        TextBox m_primaryId;
        TextBox m_secondaryId;
        Button m_next;

        #endregion
        #region Properties
        /// <summary>
        /// Resolved from ObjectBuilder on every access; FindItems touches it twice per search.
        /// </summary>
        private static IAccountServices AccountService
        {
            get { return ObjectBuilder.GetInstance<IAccountServices>(); }
        }

        /// <summary>
        /// Lazily creates an empty state on first read, so LoadState and FindItems never see a null
        /// state object, though the setter can still store null.
        /// </summary>
        public StateItemAccount ControlState
        {
            get
            {
                if (m_controlState == null)
                {
                    m_controlState = new StateItemAccount();
                }
                return m_controlState;
            }
            set { m_controlState = value; }
        }

        /// <summary>
        /// OnInit registers this property by name with the claims modifier. In FindItems a value of
        /// 0 or less means no account restriction and is passed as null.
        /// </summary>
        public Int32 ConstraintAccountId
        {
            get;
            set;
        }

        #endregion

        #region SearchPanel

        protected override void CreateChildControls()
        {
            // Clearing first keeps repeated calls from adding a second search panel and duplicate
            // columns.
            Controls.Clear();
            base.CreateChildControls();

            m_searchPanel = new SearchPanel
            {
                ID = "m_searchPanel",
                CriteriaBoxTemplate = new CriteriaBoxTemplate { Owner = this },
                SelectedItemToolbarTemplate = new SelectedItemToolbarTemplate { Owner = this },
                SearchErrorDomainEvent = DomainEvents.SearchError,
                FindItemsDelegate = FindItems,
                LabelClass = "CSS_Label",
                ButtonClass = "CSS_Button"
            };

            // Validation runs before the criteria are saved; ValidatedCriteria then copies them
            // into ControlState for FindItems to read.
            m_searchPanel.ValidatingCriteria += new EventHandler<ValidatingCriteriaEventArgs>(m_searchPanel_ValidatingCriteria);
            m_searchPanel.ValidatedCriteria += new EventHandler<EventArgs>(m_searchPanel_ValidatedCriteria);
            Controls.Add(m_searchPanel);

            GridControlExt result = m_searchPanel.ResultGrid;

            // Grid keys are the account Id values, so SelectedValues holds ids that m_next_Click
            // passes on as AccountId.
            result.DataKeyField = "Id";

            RentaRel.Framework.Web.WebControls.GridControlColumn column = new RentaRel.Framework.Web.WebControls.GridControlColumn();
            column.Sortable = true;
            column.Width = 200;
            column.DataField = "FirstName";
            column.HeaderText = PolishResources.FirstName;
            result.Columns.Add(column);

            // Results sort by first name until the user chooses another sortable column.
            result.DefaultSortColumn = column.DataField;

            column = new RentaRel.Framework.Web.WebControls.GridControlColumn();
            column.Sortable = true;
            column.Width = 230;
            column.DataField = "Surname";
            column.HeaderText = PolishResources.LastName;
            result.Columns.Add(column);

            column = new RentaRel.Framework.Web.WebControls.GridControlColumn();
            column.Sortable = true;
            column.Width = 200;
            column.DataField = "PrimaryId";
            column.HeaderText = PolishResources.PrimaryIdentificator;
            result.Columns.Add(column);

            column = new RentaRel.Framework.Web.WebControls.GridControlColumn();
            column.Sortable = true;
            column.Width = 190;
            column.DataField = "SecondaryId";
            column.HeaderText = PolishResources.SecondaryIdentifier;
            result.Columns.Add(column);
        }

        /// <summary>
        /// Lays out two rows, each holding four cells: a label at 15% and an input at 35%, twice.
        /// Each row therefore adds up to 100% of the table's width.
        /// </summary>
        class CriteriaBoxTemplate : ITemplate
        {
            public AccountSearch Owner;

            public void InstantiateIn(Control container)
            {
                Table table = new Table
                {
                    Width = Unit.Percentage(100),
                    CellSpacing = 2,
                    CellPadding = 2,
                    BorderWidth = 0
                };
                table.Style[HtmlTextWriterStyle.TextAlign] = "left";

                TableRow row = new TableRow();

                TableCell cell = new TableCell();
                cell.CssClass = "CSS_Label";
                cell.Width = Unit.Percentage(15);

                Label label = new Label();
                label.Text = PolishResources.FirstName + ":";
                cell.Controls.Add(label);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.CssClass = "CSS_Label";
                cell.Width = Unit.Percentage(35);
                // The text box is stored on the owning control so LoadState, SaveState and
                // validation can reach it.
                Owner.m_firstName = new TextBoxControlExt();
                Owner.m_firstName.ID = "m_firstName";
                Owner.m_firstName.CssClass = "CSS_TextBox";
                Owner.m_firstName.Width = Unit.Percentage(98);
                cell.Controls.Add(Owner.m_firstName);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.CssClass = "CSS_Label";
                cell.Width = Unit.Percentage(15);

                label = new Label();
                label.Text = PolishResources.LastName + ":";
                cell.Controls.Add(label);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.CssClass = "CSS_Label";
                cell.Width = Unit.Percentage(35);
                Owner.m_lastName = new TextBoxControlExt();
                Owner.m_lastName.ID = "m_lastName";
                Owner.m_lastName.CssClass = "CSS_TextBox";
                Owner.m_lastName.Width = Unit.Percentage(98);
                cell.Controls.Add(Owner.m_lastName);
                row.Cells.Add(cell);
                table.Rows.Add(row);

                row = new TableRow();

                cell = new TableCell();
                cell.CssClass = "CSS_Label";
                cell.Width = Unit.Percentage(15);

                label = new Label();
                label.Text = PolishResources.PrimaryIdentificator + ":";
                cell.Controls.Add(label);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.CssClass = "CSS_Label";
                cell.Width = Unit.Percentage(35);
                // The id boxes are plain TextBoxes, so, unlike the name boxes, validation does not
                // check them.
                Owner.m_primaryId = new TextBox();
                Owner.m_primaryId.ID = "m_primaryId";
                Owner.m_primaryId.CssClass = "CSS_TextBox";
                Owner.m_primaryId.Width = Unit.Percentage(98);
                cell.Controls.Add(Owner.m_primaryId);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.CssClass = "CSS_Label";
                cell.Width = Unit.Percentage(15);
                label = new Label();
                label.Text = PolishResources.SecondaryIdentifier + ":";
                cell.Controls.Add(label);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.CssClass = "CSS_Label";
                cell.Width = Unit.Percentage(35);
                Owner.m_secondaryId = new TextBox();
                Owner.m_secondaryId.ID = "m_secondaryId";
                Owner.m_secondaryId.CssClass = "CSS_TextBox";
                Owner.m_secondaryId.Width = Unit.Percentage(98);
                cell.Controls.Add(Owner.m_secondaryId);
                row.Cells.Add(cell);

                table.Rows.Add(row);
                container.Controls.Add(table);
            }
        }

        /// <summary>
        /// Supplies the toolbar shown for a selected result, holding only the choose button.
        /// </summary>
        class SelectedItemToolbarTemplate : ITemplate
        {
            public AccountSearch Owner;

            public void InstantiateIn(Control container)
            {
                Owner.m_next = new Button();
                Owner.m_next.ID = "m_next";
                Owner.m_next.Text = PolishResources.Choose;
                Owner.m_next.CssClass = "CSS_Button";
                // The handler is private to AccountSearch and is reached through Owner, since this
                // nested class can see private members.
                Owner.m_next.Click += new EventHandler(Owner.m_next_Click);
                container.Controls.Add(Owner.m_next);
            }
        }

        /// <summary>
        /// Pushes the stored criteria and grid settings back into the controls. EnsureChildControls
        /// must run first because the text boxes only exist after the templates are built.
        /// </summary>
        protected override void LoadState()
        {
            base.LoadState();

            EnsureChildControls();

            m_lastName.Text = ControlState.LastName;
            m_firstName.Text = ControlState.FirstName;
            m_primaryId.Text = ControlState.PrimaryId;
            m_secondaryId.Text = ControlState.SecondaryId;

            m_searchPanel.ResultPanelVisible = ControlState.ResultPanelVisible;

            GridControlExt result = m_searchPanel.ResultGrid;
            // A null flag keeps the grid's current order; true maps to "asc" and false to "desc".
            result.SortOrder = ControlState.IsSortingAscending.HasValue ? (ControlState.IsSortingAscending.Value ? "asc" : "desc") : result.SortOrder;
            // SortName is set even when the stored field is null.
            result.SortName = ControlState.SortByField;

            if (!string.IsNullOrEmpty(ControlState.GridSelectedItem))
            {
                result.SetSelectedValue(ControlState.GridSelectedItem);
            }

            // Only a positive page size or page number is applied; null, 0 or a negative value
            // leaves the grid's own value in place.
            if (ControlState.RecordPerPage.HasValue)
            {
                if (ControlState.RecordPerPage.Value > 0)
                {
                    result.RecordPerPage = ControlState.RecordPerPage;
                }
            }

            if (ControlState.GridCurrentPage.HasValue)
            {
                if (ControlState.GridCurrentPage.Value > 0)
                {
                    result.CurrentPage = ControlState.GridCurrentPage;
                }
            }
        }

        /// <summary>
        /// Copies the text box values and grid settings into ControlState. FindItems reads its
        /// criteria from here, not from the text boxes.
        /// </summary>
        protected override void SaveState()
        {
            base.SaveState();

            EnsureChildControls();

            ControlState.LastName = m_lastName.Text;
            ControlState.FirstName = m_firstName.Text;
            ControlState.PrimaryId = m_primaryId.Text;
            ControlState.SecondaryId = m_secondaryId.Text;
            ControlState.ResultPanelVisible = m_searchPanel.ResultPanelVisible;

            GridControlExt result = m_searchPanel.ResultGrid;

            ControlState.SortByField = result.SortName;
            // Any casing of "asc" gives true and any other non-null order, such as "desc", gives
            // false; a null order is stored as null.
            ControlState.IsSortingAscending = result.SortOrder != null ? result.SortOrder.Equals("asc", StringComparison.OrdinalIgnoreCase) : (bool?)null;
            ControlState.RecordPerPage = result.RecordPerPage;
            // Only the first selected key is kept; with no selection the stored item is null.
            ControlState.GridSelectedItem = result.SelectedValues.Count > 0 ? result.SelectedValues[0] : null;
            ControlState.GridCurrentPage = result.CurrentPage;
        }

        #endregion

        #region Control's event

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Registers ConstraintAccountId under this control's ClientID so the claim expression
            // can set it.
            ClaimDrivenModifier.AddControlToModify(ClientID, "ConstraintAccountId", new ClaimsDrivenModifierExpression("VIP_HUNT_LCL_EDT", ExpressionType.ClaimAccountUnitRestriction));
        }

        private void m_next_Click(object sender, EventArgs e)
        {
            // Nothing happens when no row is selected.
            if (m_searchPanel.IsRowSelected())
            {
                var queryArg = new RentaRel.Framework.Web.Core.Navigation.QueryArgNavigation();
                queryArg.Key = "ProfileSearch";
                queryArg.CommandName = "ProfileSearch";
                // The parameter value is the grid's Id key of the first selected row.
                queryArg.Params.Add("AccountId", m_searchPanel.ResultGrid.SelectedValues[0]);
                MoveNext(queryArg);                
            }
        }

        /// <summary>
        /// The paging arguments come from the search panel. a_allItemCount receives the total
        /// number of matches, not just this page, so the panel can compute page counts.
        /// </summary>
        private DataTable FindItems(int? a_firstIndex, int? a_maxCount, string a_sortedProperty, bool? a_sortAscending, out int a_allItemCount)
        {
            // ConstraintApplications is inherited and passed through as it stands.
            var accounts = AccountService.GetAccountByParameters
                    (
                        ControlState.FirstName,
                        ControlState.LastName,
                        ControlState.PrimaryId,
                        ControlState.SecondaryId,
                        ConstraintApplications,
                        ConstraintAccountId > 0 ? (int?)ConstraintAccountId : null,
                        a_firstIndex,
                        a_maxCount,
                        a_sortedProperty,
                        a_sortAscending,
                        out a_allItemCount
                    );
            return AccountService.GetDataTableAccount(accounts);
        }

        private void m_searchPanel_ValidatingCriteria(object sender, ValidatingCriteriaEventArgs e)
        {
            string message;
            // The || short-circuits, so the last name is checked first. If it fails, the first
            // name is not checked and the message comes from the last name. If both pass, the
            // message left is the one from the first name check.
            e.Cancel = !m_lastName.Validate(out message)
                    || !m_firstName.Validate(out message);

            e.Message = message;
        }

        private void m_searchPanel_ValidatedCriteria(object sender, EventArgs e)
        {
            // Saving here means the search that follows uses the criteria that were just
            // validated.
            SaveState();
        }
        #endregion

    }
}
