/*
 * Builds a search screen for events: criteria fields for a GUID identifier, an account name and a
 * date range sit above a SearchPanel whose paged, sortable grid lists the matching events. The
 * panel raises ValidatingCriteria, where the fields are checked, and then ValidatedCriteria, which
 * copies the fields and the grid settings into ControlState. Its FindItems callback reads those
 * saved criteria, queries the events service and returns a DataTable. LoadState pushes
 * ControlState back into the fields and the grid, so criteria, paging, sorting and selection are
 * restored on return. The Details button passes the selected row's key on to the next navigation
 * step.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources;
using RentaRel.Identity.Provider.WebControls.UserIntegrationModule;
using RentaRel.Framework;
using RentaRel.Framework.Environment;
using System.Data;
using UserIntegration.ServiceLayer;
using UserIntegration.DomainModel;

namespace RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Report
{
    /// <summary>
    /// Wyszukiwanie zdarzeń.
    /// </summary>
    public partial class EventsSearch : NavigableMessageControl, RentaRel.Framework.Web.Core.Navigation.QueryNavigator.IControlState<StateItem>
    {
        /// <summary>
        /// Backing field for ControlState; it stays null until a state object is assigned through
        /// the setter.
        /// </summary>
        private StateItem m_controlState;

        /// <summary>
        /// Created in CreateChildControls; it holds the criteria box, the toolbar and the result
        /// grid.
        /// </summary>
        private SearchPanel m_searchPanel;
        /// <summary>
        /// Assigned by SelectedItemToolbarTemplate when the panel instantiates its toolbar.
        /// </summary>
        protected Button m_details;

        /// <summary>
        /// Filled by CriteriaBoxTemplate.InstantiateIn, so these stay null until the panel has
        /// built its criteria box; LoadState, SaveState and the validation handler all need them to
        /// exist by then.
        /// </summary>
        protected GuidMaskedTextBoxControl m_identifier;
        protected TextBoxControlExt m_login;
        protected DatePickerControl m_dateFrom;
        protected DatePickerControl m_dateTo;
        protected TextBoxControlExt m_source;

        /// <summary>
        /// Resolved through ObjectBuilder on every access; FindItems reads it twice, once to search
        /// and once to convert the result.
        /// </summary>
        private static UserIntegration.ServiceLayer.IEventsServices EventsService
        {
            get
            {
                return RentaRel.Framework.ObjectBuilder.GetInstance<UserIntegration.ServiceLayer.IEventsServices>();
            }
        }

        #region NavigableMessageControl

        /// <summary>
        /// Tworzy kontrolki.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Removes any earlier children so that rebuilding the control does not add a second
            // panel.
            Controls.Clear();
            // Both templates keep a reference to this control so they can store the inputs and the
            // button they create in its fields. FindItems is the panel's data source.
            this.m_searchPanel = new SearchPanel()
            {
                ID = "m_searchPanel",
                CriteriaBoxTemplate = new CriteriaBoxTemplate() { Owner = this },
                SelectedItemToolbarTemplate = new SelectedItemToolbarTemplate() { Owner = this },
                SearchErrorDomainEvent = DomainEvents.SearchError,
                FindItemsDelegate = new FindItemsDelegate(FindItems),
                LabelClass = "CSS_Label",
                ButtonClass = "CSS_Button",
            };
            // Validation comes first; the ValidatedCriteria handler is what writes the criteria
            // into ControlState, which FindItems then reads.
            m_searchPanel.ValidatingCriteria += new EventHandler<ValidatingCriteriaEventArgs>(m_eventsPanel_ValidatingCriteria);
            m_searchPanel.ValidatedCriteria += new EventHandler<EventArgs>(m_eventsPanel_ValidatedCriteria);
            this.Controls.Add(m_searchPanel);

            var grid = m_searchPanel.ResultGrid;

            // Selected grid values come from the Id field, and m_details_Click sends the first of
            // them as the "ID" parameter.
            grid.DataKeyField = "Id";
            // These are the page size choices; LoadState restores a saved size only if it is above
            // zero.
            grid.RecordPerPageOptions = "5, 10";

            var column = new GridControlColumn()
            {
                Sortable = true,
                Width = new Unit(450),
                DataField = "Identifier",
                HeaderText = PolishResources.ID
            };
            grid.Columns.Add(column);
            // The identifier column is used for sorting when no other sort is chosen.
            grid.DefaultSortColumn = column.DataField;

            column = new GridControlColumn()
            {
                Sortable = true,
                Width = new Unit(180),
                DataField = "AccountName",
                HeaderText = PolishResources.AccountName
            };
            grid.Columns.Add(column);

            column = new GridControlColumn()
            {
                Sortable = true,
                Width = new Unit(150),
                DataField = "Date",
                HeaderText = PolishResources.Date
            };
            grid.Columns.Add(column);

            column = new GridControlColumn()
            {
                Sortable = true,
                Width = new Unit(50),
                DataField = "Source",
                HeaderText = PolishResources.Source,
            };
            grid.Columns.Add(column);
        }

        /// <summary>
        /// Ustawia szukane dane.
        /// </summary>
        protected override void LoadState()
        {
            // Copies the saved criteria back into the inputs, which the criteria template must
            // already have created.
            m_identifier.Text = ControlState.Identifier;
            m_login.Text = ControlState.AccountName;
            m_dateFrom.SelectedDate = ControlState.DateFrom;
            m_dateTo.SelectedDate = ControlState.DateTo;
            m_searchPanel.ResultPanelVisible = ControlState.ResultPanelVisible;

            var grid = m_searchPanel.ResultGrid;
            // True maps to "asc" and false to "desc"; with no saved direction the grid keeps its
            // current order.
            grid.SortOrder = ControlState.IsSortingAscending.HasValue ? (ControlState.IsSortingAscending.Value ? "asc" : "desc") : grid.SortOrder;
            grid.SortName = ControlState.SortByField;
            // A saved key is reselected only if it is not empty.
            if (!string.IsNullOrEmpty(ControlState.GridSelectedItem))
            {
                grid.SetSelectedValue(ControlState.GridSelectedItem);
            }
            // A null or non-positive page size or page number leaves the grid's own value in
            // place; for example, a saved page of 0 is ignored.
            if (ControlState.RecordPerPage != null)
            {
                if (ControlState.RecordPerPage > 0)
                {
                    grid.RecordPerPage = ControlState.RecordPerPage;
                }
            }
            if (ControlState.CurrentPageList != null)
            {
                if (ControlState.CurrentPageList > 0)
                {
                    grid.CurrentPage = ControlState.CurrentPageList;
                }
            }
        }

        /// <summary>
        /// Zapisuje szukane dane.
        /// </summary>
        protected override void SaveState()
        {
            // Runs from the ValidatedCriteria handler, so FindItems sees the criteria that were
            // just entered.
            ControlState.Identifier = m_identifier.Text;
            ControlState.AccountName = m_login.Text;
            ControlState.DateFrom = m_dateFrom.SelectedDate;
            ControlState.DateTo = m_dateTo.SelectedDate;
            ControlState.ResultPanelVisible = m_searchPanel.ResultPanelVisible;

            var grid = m_searchPanel.ResultGrid;
            // Only the first selected key is kept; if nothing is selected, null is stored.
            ControlState.GridSelectedItem = (grid.SelectedValues.Count > 0) ? grid.SelectedValues[0] : null;
            ControlState.RecordPerPage = grid.RecordPerPage;
            ControlState.CurrentPageList = grid.CurrentPage;
            ControlState.SortByField = grid.SortName;
            // A null sort order stores null. "asc" in any letter case stores true and every other
            // text stores false, which LoadState turns back into "asc" or "desc".
            ControlState.IsSortingAscending = (grid.SortOrder == null) ? (bool?)null : grid.SortOrder.Equals("asc", StringComparison.OrdinalIgnoreCase);
        }

        #endregion // NavigableMessageControl

        #region CreateChildControls Delegate

        /// <summary>
        /// Wyszukiwanie rekodrów.
        /// </summary>
        private DataTable FindItems(int? a_firstIndex, int? a_maxCount, string a_sortedProperty, bool? a_sortAscending, out int a_allItemCount)
        {
            a_allItemCount = 1;
            // Filters come from ControlState rather than straight from the inputs. An empty
            // identifier means no identifier filter; otherwise the text is parsed by new Guid,
            // which throws FormatException if the text is not in GUID form.
            return EventsService.GetEventsDataTable(
                EventsService.Find(
                        string.IsNullOrEmpty(ControlState.Identifier) ? (Guid?)null : new Guid(ControlState.Identifier),
                        ControlState.AccountName,
                        ControlState.DateFrom,
                        ControlState.DateTo == null ? (DateTime?)null : ControlState.DateTo.Value.AddDays(1).Date.AddMilliseconds(-1),
                        a_firstIndex ?? 0,
                        a_maxCount ?? int.MaxValue,
                        a_sortedProperty,
                        a_sortAscending,
                        out a_allItemCount)
                );
        }

        #endregion // CreateChildControls Delegate

        #region Private Methods

        /// <summary>
        /// Waliduje datę.
        /// </summary>
        private bool ValidateDate(DateTime? a_date)
        {
            // A null date counts as valid, since it sets no bound.
            if (a_date.HasValue)
            {
                // Both bounds are exclusive and follow the range of SqlDateTime, so a date equal
                // to SqlDateTime.MinValue or MaxValue is rejected.
                return a_date < System.Data.SqlTypes.SqlDateTime.MaxValue.Value && a_date > System.Data.SqlTypes.SqlDateTime.MinValue.Value;
            }
            return true;
        }

        #endregion // Private Methods

        #region Event Handlers


        // Walidacja stron
        private void m_eventsPanel_ValidatedCriteria(object sender, EventArgs e)
        {
            // Saving here puts the validated criteria into ControlState before the panel runs the
            // search.
            SaveState();
        }

        // Walidacja wyszukiwania
        private void m_eventsPanel_ValidatingCriteria(object sender, ValidatingCriteriaEventArgs e)
        {
            string message;
            // The && short-circuits: if the login fails, the identifier is not checked and message
            // holds the login's text. If both pass, message holds whatever the identifier
            // validation returned.
            bool validCriteria = m_login.Validate(out message) && m_identifier.Validate(out message);

            // A date outside the SqlDateTime range overrides any earlier message with one that
            // states the allowed bounds.
            if (!ValidateDate(m_dateFrom.SelectedDate) || !ValidateDate(m_dateTo.SelectedDate))
            {
                validCriteria = false;
                message = string.Format(PolishResources.InvalidDate, System.Data.SqlTypes.SqlDateTime.MinValue.Value.ToShortDateString(), System.Data.SqlTypes.SqlDateTime.MaxValue.Value.ToShortDateString());
            }

            // The message is handed to the panel even when the criteria are valid.
            e.Cancel = !validCriteria;
            e.Message = message;
        }

        // Nawigacja do edycji
        private void m_details_Click(object sender, EventArgs e)
        {
            // If no row is selected, the click does nothing.
            if (m_searchPanel.IsRowSelected())
            {
                QueryArgNavigation navigation = new QueryArgNavigation();
                navigation.Key = "EventsDetails";
                navigation.CommandName = "EventsDetails";
                // The value passed is the row's Id key, as set by DataKeyField in
                // CreateChildControls.
                navigation.Params.Add("ID", m_searchPanel.ResultGrid.SelectedValues[0]); // string nazwyID eventu (identyfikator przekazywany)
                MoveNext(navigation);
            }
        }

        #endregion // Event Handlers

        #region Implement IControlState (zapamiętywanie stanu kontrolki)

        /// <summary>
        /// Returns a new empty StateItem when none has been assigned, so reads never see null.
        /// </summary>
        public StateItem ControlState
        {
            get
            {
                return m_controlState ?? new StateItem();
            }
            set
            {
                m_controlState = value;
            }
        }

        #endregion // Implement IControlState

        #region CriteriaBoxTemplate

        /// <summary>
        /// Wypełnia kryteria wyszukiwania.
        /// </summary>
        private class CriteriaBoxTemplate : ITemplate
        {
            public EventsSearch Owner;

            /// <summary>
            /// Creates the four criteria inputs and stores them in the owner's fields. It lays them
            /// out in a two-row table, with identifier and account name in the first row and date
            /// from and date to in the second; each label cell is 15% wide and each input cell 35%.
            /// </summary>
            public void InstantiateIn(Control container)
            {
                #region Login

                Owner.m_login = new TextBoxControlExt();
                Owner.m_login.ID = "m_login";
                Owner.m_login.Width = new Unit(97, UnitType.Percentage);
                // The login input accepts at most 36 characters.
                Owner.m_login.MaxLength = 36;
                Owner.m_login.CssClass = "CSS_TextBox";
                #endregion // Login

                #region INDEX

                Owner.m_identifier = new GuidMaskedTextBoxControl();
                Owner.m_identifier.ID = "m_identifier";
                Owner.m_identifier.Width = new Unit(97, UnitType.Percentage);
                Owner.m_identifier.CssClass = "CSS_TextBox";
                #endregion // INDEX

                #region m_dateFrom

                Owner.m_dateFrom = new DatePickerControl();
                Owner.m_dateFrom.ID = "m_dateFrom";
                Owner.m_dateFrom.Width = new Unit(97, UnitType.Percentage);
                Owner.m_dateFrom.Enabled = true;
                Owner.m_dateFrom.DisplayMode = RentaRel.Framework.Web.Core.WebControls.DatePickerDisplayModes.DateOnly;
                // Both dates start at the current application time; LoadState overwrites them with
                // saved values when it runs.
                Owner.m_dateFrom.SelectedDate = DateTimeApp.Now;


                #endregion // m_dateFrom

                #region m_dateTo

                Owner.m_dateTo = new DatePickerControl();
                Owner.m_dateTo.ID = "m_dateTo";
                Owner.m_dateTo.Width = new Unit(97, UnitType.Percentage);
                Owner.m_dateTo.Enabled = true;
                Owner.m_dateTo.DisplayMode = RentaRel.Framework.Web.Core.WebControls.DatePickerDisplayModes.DateOnly;
                Owner.m_dateTo.SelectedDate = DateTimeApp.Now;


                #endregion // m_dateTo

                Table tabOwner = new Table();
                tabOwner.Width = new Unit(100, UnitType.Percentage);
                TableRow tabRow = new TableRow();
                tabOwner.Rows.Add(tabRow);

            #region Index

                TableCell cellAdCol1 = new TableCell();
                cellAdCol1.Width = new Unit(15, UnitType.Percentage);
                cellAdCol1.CssClass = "CSS_Label";
                cellAdCol1.Text = PolishResources.ID + ":";
                tabRow.Cells.Add(cellAdCol1);

                TableCell cellAdCol2 = new TableCell();
                cellAdCol2.Width = new Unit(35, UnitType.Percentage);
                cellAdCol2.CssClass = "CSS_Text";
                cellAdCol2.Controls.Add(Owner.m_identifier);
                tabRow.Cells.Add(cellAdCol2);

                #endregion // Index

                #region Login

                TableCell cellAdCol3 = new TableCell();
                cellAdCol3.Width = new Unit(15, UnitType.Percentage);
                cellAdCol3.CssClass = "CSS_Label";
                cellAdCol3.Text = PolishResources.AccountName + ":";
                tabRow.Cells.Add(cellAdCol3);

                TableCell cellAdCol4 = new TableCell();
                cellAdCol4.Width = new Unit(35, UnitType.Percentage);
                cellAdCol4.CssClass = "CSS_Label";
                cellAdCol4.Controls.Add(Owner.m_login);
                tabRow.Cells.Add(cellAdCol4);
                #endregion // Login

                tabRow = new TableRow();
                tabOwner.Rows.Add(tabRow);

                #region m_dateFrom

                cellAdCol1 = new TableCell();
                cellAdCol1.Width = new Unit(15, UnitType.Percentage);
                cellAdCol1.CssClass = "CSS_Label";
                cellAdCol1.Text = PolishResources.DateFrom + ":";
                tabRow.Cells.Add(cellAdCol1);

                cellAdCol2 = new TableCell();
                cellAdCol2.Width = new Unit(35, UnitType.Percentage);
                cellAdCol2.CssClass = "CSS_Text";
                cellAdCol2.Controls.Add(Owner.m_dateFrom);
                tabRow.Cells.Add(cellAdCol2);

                #endregion  // m_dateFrom

                #region m_dateTo

                cellAdCol3 = new TableCell();
                cellAdCol3.Width = new Unit(15, UnitType.Percentage);
                cellAdCol3.CssClass = "CSS_Label";
                cellAdCol3.Text = PolishResources.DateTo + ":";
                tabRow.Cells.Add(cellAdCol3);

                cellAdCol4 = new TableCell();
                cellAdCol4.Width = new Unit(35, UnitType.Percentage);
                cellAdCol4.CssClass = "CSS_Text";
                cellAdCol4.Controls.Add(Owner.m_dateTo);
                tabRow.Cells.Add(cellAdCol4);

                #endregion // m_dateTo

                container.Controls.Add(tabOwner);
            }
        }

        #endregion // CriteriaBoxTemplate

        #region SelectedItemToolbarTemplate

        /// <summary>
        /// Wypełnia toolbar.
        /// </summary>
        private class SelectedItemToolbarTemplate : ITemplate
        {
            public EventsSearch Owner;

            /// <summary>
            /// Creates the Details button, stores it in the owner and wires its click to
            /// m_details_Click.
            /// </summary>
            public void InstantiateIn(Control container)
            {
                Owner.m_details = new Button();
                Owner.m_details.ID = "m_Details";
                Owner.m_details.Text = PolishResources.Details;
                Owner.m_details.Visible = true;
                Owner.m_details.CssClass = "CSS_Button";
                Owner.m_details.Click += new EventHandler(Owner.m_details_Click);

                container.Controls.Add(Owner.m_details);
            }
        }

        #endregion // SelectedItemToolbarTemplate
    }
}
