/*
 * Provides an abstract ASP.NET search control that lists hierarchies filtered by name and
 * activation state in a paged, sortable grid, and leaves the show and choose actions to derived
 * classes. CreateChildControls builds three parts: a header with application and hierarchy name
 * labels, a search panel whose templates create the name box, activation list and action buttons,
 * and a back button. On a first request InitControl fills the header labels from the navigation
 * parameters. Once the criteria pass validation, the entered values are copied into ViewState
 * filters that FindItems passes to the hierarchy service. LoadState and SaveState copy the inputs
 * and grid settings to and from a HierarchySearchStateItem.
 */
namespace RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration.Hierarchy
{
    using Unit = System.Web.UI.WebControls.Unit;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using RentaRel.Framework;
    using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
    using RentaRel.Framework.Web.WebControls;
    using RentaRel.Identity.Provider.WebControls.Common;
    using RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration.StateItems;
    using RentaRel.Identity.Provider.WebControls.Utility;
    using global::HierarchyToApplicationIntegration.DomainModel;
    using global::HierarchyToApplicationIntegration.DomainModel.Events;
    using global::HierarchyToApplicationIntegration.ServiceLayer.DataTransfer;
    using global::HierarchyToApplicationIntegration.ServiceLayer.Interfaces;

    /// <summary>
    /// T fixes the hierarchy element type and so selects which IHierarchyServices&lt;T&gt;
    /// implementation ObjectBuilder supplies; derived classes must provide the Show and Choose
    /// click handlers.
    /// </summary>
    public abstract class HierarchyBaseSearch<T> : NavigableMessageControl, IControlState<HierarchySearchStateItem>
        where T : HierarchyElement<T>
    {
        /// <summary>
        /// Gets usługi aplikacji
        /// </summary>
        private static IApplicationServices AppService
        {
            get
            {
                // Resolved from ObjectBuilder on every access; the control keeps no instance of
                // its own.
                return ObjectBuilder.GetInstance<IApplicationServices>();
            }
        }

        /// <summary>
        /// Gets połączenie z surową warstwą biznesową drzewo linijek bazowych
        /// </summary>
        private static IHierarchyServices<T> HierarchyService
        {
            get
            {
                // Resolved on every access like AppService; the closed generic type picks the
                // service for T.
                return ObjectBuilder.GetInstance<IHierarchyServices<T>>();
            }
        }

        /// <summary>
        /// Gets or sets nazwa drzewa linijek
        /// </summary>
        protected string Name
        {
            get
            {
                // Name is the name filter FindItems sends to the service; when nothing is stored
                // it yields an empty string rather than null.
                if (this.ViewState["NAME"] != null)
                {
                    return this.ViewState["NAME"].ToString();
                }

                return string.Empty;
            }

            set
            {
                this.ViewState["NAME"] = value;
            }
        }

        /// <summary>
        /// Gets or sets wartość mówiąca czy drzewo linijek jest aktywne
        /// </summary>
        protected bool? Active
        {
            get
            {
                // Active has three states, and null means no activation filter. The stored bool?
                // is turned into text and parsed back, so a stored true reads as "True" and parses
                // to true, while text that does not parse gives false.
                if (this.ViewState["ACTIVE"] != null)
                {
                    bool temp;
                    bool.TryParse(this.ViewState["ACTIVE"].ToString(), out temp);
                    return temp;
                }

                return null;
            }

            set
            {
                this.ViewState["ACTIVE"] = value;
            }
        }

        /// <summary>
        /// Gets or sets control state.
        /// </summary>
        public HierarchySearchStateItem ControlState
        {
            get
            {
                // Created on first read, so LoadState and SaveState never get null, even before
                // any state item has been assigned.
                if (m_controlState == null)
                {
                    m_controlState = new HierarchySearchStateItem();
                }

                return m_controlState;
            }

            set
            {
                m_controlState = value;
            }
        }

        /// <summary>
        /// Creates child controls
        /// </summary>
        protected override void CreateChildControls()
        {
            // Clearing first stops a repeated build from adding a second copy of the layout next
            // to the existing children.
            this.Controls.Clear();
            m_infoPanel = new Panel();
            m_infoPanel.ID = "m_infoPanel";
            m_infoPanel.Visible = true;
            m_infoPanel.Style[HtmlTextWriterStyle.TextAlign] = "left";

            // Header table with two rows, application and hierarchy name, each made of a caption
            // cell and a value cell holding a Label that InitControl fills.
            Table m_Table = new Table();
            m_Table.Style[HtmlTextWriterStyle.TextAlign] = "center";
            m_Table.CssClass = "CSS_InfoTable";
            TableRow m_Row = new TableRow();
            TableCell m_Cell = new TableCell();
            m_Cell = new TableCell();
            m_Cell.Text = Resources.PolishResources.Application + ":";
            m_Cell.CssClass = "CSS_LabelInfo";
            m_Cell.Style[HtmlTextWriterStyle.TextAlign] = "left";
            m_Row.Cells.Add(m_Cell);
            m_Cell = new TableCell();
            m_Cell.CssClass = "CSS_TextInfo";
            m_Cell.Style[HtmlTextWriterStyle.TextAlign] = "left";

            m_ApplicationName = new Label();
            m_Cell.Controls.Add(m_ApplicationName);
            m_Row.Cells.Add(m_Cell);
            m_Table.Rows.Add(m_Row);

            m_Row = new TableRow();
            m_Cell = new TableCell();
            m_Cell.Text = Resources.PolishResources.HierarchyName + ":";
            m_Cell.CssClass = "CSS_LabelInfo";
            m_Cell.Style[HtmlTextWriterStyle.TextAlign] = "left";
            m_Row.Cells.Add(m_Cell);
            m_Cell = new TableCell();
            m_Cell.CssClass = "CSS_TextInfo";
            m_Cell.Style[HtmlTextWriterStyle.TextAlign] = "left";

            m_hierarchyName = new Label();
            m_Cell.Controls.Add(m_hierarchyName);
            m_Row.Cells.Add(m_Cell);
            m_Table.Rows.Add(m_Row);
            m_infoPanel.Controls.Add(m_Table);
            this.Controls.Add(m_infoPanel);

            // Each template gets this control as Owner so that, when the panel instantiates it, it
            // can store the name box, activation list and buttons in this control's fields.
            // FindItems is handed over as the grid's data source, and search errors go through
            // DomainEvents.SearchError.
            m_searchPanel = new SearchPanel()
            {
                ID = "m_searchPanel",
                CriteriaBoxTemplate = new CriteriaBoxTemplate()
                {
                    Owner = this
                },
                SelectedItemToolbarTemplate = new SelectedItemToolbarTemplate()
                {
                    Owner = this
                },
                SearchErrorDomainEvent = DomainEvents.SearchError,
                FindItemsDelegate = FindItems,
                LabelClass = "CSS_Label",
                ButtonClass = "CSS_Button"
            };
            // Validating can cancel the search with a message; Validated runs only for accepted
            // criteria and sets the filters that FindItems reads.
            m_searchPanel.ValidatingCriteria += m_searchPanel_ValidatingCriteria;
            m_searchPanel.ValidatedCriteria += m_searchPanel_ValidatedCriteria;
            this.Controls.Add(m_searchPanel);

            GridControlExt resGrid = m_searchPanel.ResultGrid;
            // Rows are keyed by the Id column of the table that FindItems returns.
            resGrid.DataKeyField = "Id";
            GridControlColumn col = new GridControlColumn();
            col.Sortable = true;
            col.Width = 600;
            col.DataField = "Name";
            col.HeaderText = Resources.PolishResources.Name;
            resGrid.Columns.Add(col);
            // Name is the default sort until the user or restored state picks another column.
            resGrid.DefaultSortColumn = col.DataField;

            col = new GridControlColumn();
            col.Sortable = true;
            col.Width = 230;
            // This column shows the Yes/No text that ChangeColumnsText writes in place of the raw
            // flag.
            col.DataField = "Activated";
            col.HeaderText = Resources.PolishResources.Activated;
            resGrid.Columns.Add(col);

            Table m_tbButton = new Table();
            m_tbButton.Width = Unit.Percentage(100);
            m_tbButton.Style[HtmlTextWriterStyle.TextAlign] = "center";
            m_tbButton.CellSpacing = 0;
            m_tbButton.CellPadding = 0;
            TableRow m_rwTopBox = new TableRow();
            TableCell m_cDBField = new TableCell();
            m_cDBField.Width = Unit.Percentage(100);
            m_cDBField.Style[HtmlTextWriterStyle.TextAlign] = "right";
            // The back button sits in its own full-width, right-aligned table below the search
            // panel.
            m_back = new Button();
            m_back.ID = "m_back";
            m_back.Text = Resources.PolishResources.Back;
            m_back.Visible = true;
            m_back.CssClass = "CSS_Button";
            m_back.Click += m_back_Click;
            m_cDBField.Controls.Add(m_back);
            m_rwTopBox.Cells.Add(m_cDBField);
            m_tbButton.Controls.Add(m_rwTopBox);
            this.Controls.Add(m_tbButton);
        }

        /// <summary>
        /// Inicjalizuje kontrolkę
        /// </summary>
        /// <param name="a_NavigationArg">Obiekt z parametrami nawigacyjnymi</param>
        public override void InitControl(RentaRel.Framework.Web.Core.Navigation.QueryArgNavigation a_NavigationArg)
        {
            // Base initialisation always runs; on postbacks the header labels are not filled from
            // the parameters again.
            base.InitControl(a_NavigationArg);
            if (this.Page.IsPostBack)
            {
                return;
            }

            // A parameter is used only when present and non-null. Its value is encoded and then
            // parsed as an integer, and if parsing fails the label keeps no text.
            if (a_NavigationArg.Params != null && a_NavigationArg.Params.ContainsKey("AppId") && a_NavigationArg.Params["AppId"] != null)
            {
                int appId = -1;
                if (int.TryParse(TextHtmlEncoder.HtmlEncodeForLabel(a_NavigationArg.Params["AppId"]), out appId))
                {
                    // The resolved name is encoded before it goes into the label; an id the
                    // service does not know shows the None resource.
                    m_ApplicationName.Text = TextHtmlEncoder.HtmlEncodeForLabel(GetApplicationName(appId));
                }
            }

            if (a_NavigationArg.Params != null && a_NavigationArg.Params.ContainsKey("EditedHierarchyId") && a_NavigationArg.Params["EditedHierarchyId"] != null)
            {
                int hierarchyId = -1;
                if (int.TryParse(TextHtmlEncoder.HtmlEncodeForLabel(a_NavigationArg.Params["EditedHierarchyId"]), out hierarchyId))
                {
                    m_hierarchyName.Text = TextHtmlEncoder.HtmlEncodeForLabel(GetHierarchyName(hierarchyId));
                }
            }
        }

        /// <summary>
        /// Przed renderowaniem
        /// </summary>
        /// <param name="e">Event Arguments</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The filter options are added before every render. Their values "-1", "0" and "1" are
            // the ones LoadState and ValidatedCriteria map to all, active only and inactive only.
            BindData();
            // The Show button is hidden on every render, even though the toolbar template creates
            // it visible and wires its handler.
            m_show.Visible = false;
        }

        #region IControlState Members
        /// <summary>
        /// Loads control state
        /// </summary>
        protected override void LoadState()
        {
            base.LoadState();
            // Makes sure CreateChildControls has built the panels and the fields the templates
            // set, because the steps below write into them.
            this.EnsureChildControls();
            this.Name = this.ControlState.Name;
            m_name.Text = this.ControlState.Name;
            // Active is first reset, then set from the stored selection: "0" gives true, "1" gives
            // false, and "-1" or any other value leaves it null, meaning no filter.
            this.Active = null;
            switch (this.ControlState.Activated)
            {
                case "0":
                    this.Active = true;
                    break;
                case "1":
                    this.Active = false;
                    break;
                default:
                    break;
            }

            m_activated.SelectedValue = this.ControlState.Activated;
            m_searchPanel.ResultPanelVisible = this.ControlState.ResultVisible;
            GridControlExt resultGrid = m_searchPanel.ResultGrid;
            // A null direction keeps the grid's current order; true becomes "asc" and false
            // becomes "desc".
            resultGrid.SortOrder = this.ControlState.IsSortingAscending == null ? resultGrid.SortOrder : (this.ControlState.IsSortingAscending.Value ? "asc" : "desc");
            resultGrid.SortName = this.ControlState.SortByField;
            // A selection is restored only when one was saved; SaveState stores null when no row
            // was selected.
            if (!string.IsNullOrEmpty(this.ControlState.GridSelectedValue))
            {
                resultGrid.SetSelectedValue(this.ControlState.GridSelectedValue);
            }

            // Page size and page number are restored only when they are set and above zero, so a
            // stored 0 leaves the grid's own value in place.
            if (this.ControlState.RecordPerPage != null)
            {
                if (this.ControlState.RecordPerPage > 0)
                {
                    resultGrid.RecordPerPage = this.ControlState.RecordPerPage;
                }
            }

            if (this.ControlState.CurrentPageList != null)
            {
                if (this.ControlState.CurrentPageList > 0)
                {
                    resultGrid.CurrentPage = this.ControlState.CurrentPageList;
                }
            }
        }

        /// <summary>
        /// Saves control state
        /// </summary>
        protected override void SaveState()
        {
            base.SaveState();
            // Same guarantee as in LoadState: the inputs and grid read below must exist.
            this.EnsureChildControls();
            this.ControlState.Name = m_name.Text;
            this.ControlState.Activated = m_activated.SelectedValue;
            this.ControlState.ResultVisible = m_searchPanel.ResultPanelVisible;

            GridControlExt resultGrid = m_searchPanel.ResultGrid;
            this.ControlState.SortByField = resultGrid.SortName;
            // "asc" is compared ignoring case, so "ASC" stores true and "desc" stores false; a
            // null order stores null, which LoadState treats as keeping the current order.
            this.ControlState.IsSortingAscending = resultGrid.SortOrder == null ? (bool?)null : resultGrid.SortOrder.Equals("asc", StringComparison.OrdinalIgnoreCase);
            this.ControlState.RecordPerPage = resultGrid.RecordPerPage;
            // Only the first selected row is kept; with no selection null is stored.
            this.ControlState.GridSelectedValue = resultGrid.SelectedValues.Count > 0 ? resultGrid.SelectedValues[0] : null;
            this.ControlState.CurrentPageList = resultGrid.CurrentPage;
        }
        #endregion

        /// <summary>
        /// Supplied by derived classes; the toolbar template wires these to the Show and Choose
        /// buttons.
        /// </summary>
        protected abstract void m_show_Click(object sender, EventArgs e);

        protected abstract void m_choose_Click(object sender, EventArgs e);

        private void BindData()
        {
            m_activated.AddOptionDefault("-1", Resources.PolishResources.All);
            m_activated.AddOption("0", Resources.PolishResources.Yes);
            m_activated.AddOption("1", Resources.PolishResources.No);
        }

        /// <summary>
        /// Replaces each raw Activated value with the Yes or No text. Only text that parses as true
        /// gives Yes: "True" becomes Yes, while "False", empty text or a DBNull value, whose
        /// ToString is empty, all become No. A table without the column is returned unchanged.
        /// </summary>
        private static void ChangeColumnsText(DataTable a_table)
        {
            if (a_table.Columns["Activated"] != null)
            {
                foreach (DataRow row in a_table.Rows)
                {
                    bool b;
                    bool.TryParse(row["Activated"] != null ? row["Activated"].ToString() : string.Empty, out b);
                    row["Activated"] = b ? Resources.PolishResources.Yes : Resources.PolishResources.No;
                }
            }
        }

        /// <summary>
        /// Falls back to the None resource when the service returns no application for the id.
        /// </summary>
        private static string GetApplicationName(int a_appId)
        {
            string appName = Resources.PolishResources.None;
            ApplicationDT app = AppService.GetById(a_appId);
            if (app != null)
            {
                appName = app.Name;
            }

            return appName;
        }

        /// <summary>
        /// Falls back to the None resource when the service returns no hierarchy for the id.
        /// </summary>
        private static string GetHierarchyName(int a_hieId)
        {
            string hierarchyName = Resources.PolishResources.None;
            HierarchyDT hierarchy = HierarchyService.GetHierarchyById(a_hieId);
            if (hierarchy != null)
            {
                hierarchyName = hierarchy.Name;
            }

            return hierarchyName;
        }

        private class CriteriaBoxTemplate : ITemplate
        {
            /// <summary>
            /// Set by CreateChildControls when the template is created; InstantiateIn writes the
            /// created inputs into this owner.
            /// </summary>
            public HierarchyBaseSearch<T> Owner;

            /// <summary>
            /// Creates CriteriaBox
            /// </summary>
            /// <param name="container">container that contains CriteriaBox</param>
            public void InstantiateIn(Control container)
            {
                // Builds one row with four cells of 10, 40, 10 and 40 percent width: name caption,
                // name box, activation caption and activation list.
                Table m_tbTop = new Table();
                m_tbTop.Width = Unit.Percentage(100);
                m_tbTop.Style[HtmlTextWriterStyle.TextAlign] = "center";
                m_tbTop.CellSpacing = 4;
                m_tbTop.CellPadding = 0;
                TableRow m_rwTopBox = new TableRow();
                TableCell m_cDBField = new TableCell();
                m_cDBField.Width = Unit.Percentage(10);
                m_cDBField.Text = Resources.PolishResources.Name + ":";
                m_cDBField.CssClass = "CSS_Label";
                m_cDBField.Style[HtmlTextWriterStyle.TextAlign] = "left";
                m_rwTopBox.Cells.Add(m_cDBField);

                // Stored on Owner so SaveState, LoadState and the validation handlers can reach
                // the box; input is limited to 49 characters.
                Owner.m_name = new TextBoxControlExt();
                Owner.m_name.ID = "m_DBField_name";
                Owner.m_name.Visible = true;
                Owner.m_name.Width = Unit.Percentage(100);
                Owner.m_name.CssClass = "CSS_TextBox";
                Owner.m_name.MaxLength = 49;
                m_cDBField = new TableCell();
                m_cDBField.Width = Unit.Percentage(40);
                m_cDBField.Style[HtmlTextWriterStyle.TextAlign] = "left";
                m_cDBField.CssClass = "CSS_Label";
                m_cDBField.Controls.Add(Owner.m_name);
                m_rwTopBox.Cells.Add(m_cDBField);

                m_cDBField = new TableCell();
                m_cDBField.Text = Resources.PolishResources.Activated + ":";
                m_cDBField.Width = Unit.Percentage(10);
                m_cDBField.CssClass = "CSS_Label";
                m_rwTopBox.Cells.Add(m_cDBField);
                // No options are added here; BindData fills this list at pre-render.
                Owner.m_activated = new DropDownListControl();
                Owner.m_activated.ID = "m_DBField_activated";
                Owner.m_activated.Width = Unit.Percentage(100);
                m_cDBField = new TableCell();
                m_cDBField.Style[HtmlTextWriterStyle.TextAlign] = "left";
                m_cDBField.Width = Unit.Percentage(40);
                m_cDBField.CssClass = "CSS_Label";
                m_cDBField.Controls.Add(Owner.m_activated);
                m_rwTopBox.Cells.Add(m_cDBField);
                m_tbTop.Rows.Add(m_rwTopBox);
                container.Controls.Add(m_tbTop);
            }
        }

        private class SelectedItemToolbarTemplate : ITemplate
        {
            public HierarchyBaseSearch<T> Owner;

            /// <summary>
            /// Tworzy panel przycisków
            /// </summary>
            /// <param name="a_container">Panel na którym budowana jest zawartość</param>
            public void InstantiateIn(Control a_container)
            {
                // Both buttons call the owner's abstract handlers, so the derived class decides
                // what Show and Choose do.
                Owner.m_show = new Button();
                Owner.m_show.ID = "m_show";
                Owner.m_show.Text = Resources.PolishResources.Show;
                Owner.m_show.Visible = true;
                Owner.m_show.CssClass = "CSS_Button";
                Owner.m_show.Click += Owner.m_show_Click;
                a_container.Controls.Add(Owner.m_show);

                Owner.m_choose = new Button();
                Owner.m_choose.ID = "m_choose";
                Owner.m_choose.Text = Resources.PolishResources.Choose;
                Owner.m_choose.Visible = true;
                Owner.m_choose.CssClass = "CSS_Button";
                Owner.m_choose.Click += Owner.m_choose_Click;
                a_container.Controls.Add(Owner.m_choose);
            }
        }

        #region File Controls

        /// <summary>
        /// Backing field for ControlState. The controls below are created in CreateChildControls,
        /// except the name box, activation list and Show and Choose buttons, which the templates
        /// create.
        /// </summary>
        protected HierarchySearchStateItem m_controlState;
        protected SearchPanel m_searchPanel;
        protected DropDownListControl m_activated;
        protected Button m_choose;
        protected TextBoxControlExt m_name;
        protected Button m_show;
        protected Button m_back;
        protected Panel m_infoPanel;
        protected Label m_ApplicationName;
        protected Label m_hierarchyName;

        #endregion

        private DataTable FindItems(int? a_firstIndex, int? a_maxCount, string a_sortedProperty, bool? a_sortAscending, out int a_allItemCount)
        {
            // Name and Active are the filters last set through ValidatedCriteria or LoadState, and
            // the paging and sorting values come from the caller. The service also reports the
            // total number of matches through a_allItemCount, which is passed straight back.
            IEnumerable<HierarchyDT> hierarchies = HierarchyService.GetHierarchiesByParameters(Name, Active, a_firstIndex, a_maxCount, a_sortedProperty, a_sortAscending, out a_allItemCount);
            DataTable tableResults = HierarchyService.GetDataTableHierarchies(hierarchies);
            // A null table is returned as is, without the Yes/No conversion.
            if (tableResults != null)
            {
                ChangeColumnsText(tableResults);
            }

            return tableResults;
        }

        private void m_back_Click(object sender, EventArgs e)
        {
            // Navigates back with a new, empty navigation argument.
            MovePrev(new RentaRel.Framework.Web.Core.Navigation.QueryArgNavigation());
        }

        private void m_searchPanel_ValidatingCriteria(object sender, ValidatingCriteriaEventArgs e)
        {
            string message;
            // The search is cancelled when the name box fails its own validation, and that
            // validation's message is returned through the event arguments.
            e.Cancel = !m_name.Validate(out message);
            e.Message = message;
        }

        private void m_searchPanel_ValidatedCriteria(object sender, EventArgs e)
        {
            // The accepted inputs are first stored in the state item, then copied into the
            // ViewState filters, so later calls to FindItems use these values.
            this.SaveState();
            this.Name = m_name.Text;
            this.Active = null;
            // Same mapping as LoadState: "0" means active only, "1" inactive only, and "-1" (All)
            // leaves Active null.
            switch (m_activated.SelectedValue)
            {
                case "0":
                    this.Active = true;
                    break;
                case "1":
                    this.Active = false;
                    break;
                default:
                    break;
            }
        }
    }
}
