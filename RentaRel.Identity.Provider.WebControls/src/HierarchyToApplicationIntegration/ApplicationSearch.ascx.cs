/*
 * Provides a search screen for applications: a search panel with a name box and an active filter,
 * a result grid, and Show and Edit buttons for the selected row. Criteria and grid settings live
 * in ControlState, which SaveState fills once the panel has validated the criteria and LoadState
 * copies back into the controls. FindItems is the panel's data source. It reads the filters from
 * ControlState rather than from the controls, queries the application service, and turns the
 * Active column into localized Yes/No text. The criteria and toolbar templates assign the owner's
 * m_name, m_active, m_show and m_edit fields, so those fields stay null until the panel
 * instantiates its templates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using HierarchyToApplicationIntegration.DomainModel.Events;
using HierarchyToApplicationIntegration.ServiceLayer.DataTransfer;
using HierarchyToApplicationIntegration.ServiceLayer.Interfaces;
using RentaRel.Framework;
using RentaRel.Framework.Web;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration.Resources;
using RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration.StateItems;

namespace RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration
{
    public class ApplicationSearch : ClaimDrivenControl , IControlState<ApplicationSearchStateItem>
    {
        /// <summary>
        /// Resolves the service through ObjectBuilder on every read; this class keeps no instance
        /// of its own.
        /// </summary>
        private static IApplicationServices AppService
        {
            get { return ObjectBuilder.GetInstance<IApplicationServices>(); }
        }

        private ApplicationSearchStateItem m_controlState = null;

        protected SearchPanel m_searchPanel;
        protected DropDownListControl m_active;
        protected Button m_edit;
        protected TextBoxControlExt m_name;
        protected Button m_show;

        /// <summary>
        /// The getter recreates an empty state item whenever the field is null, so readers such as
        /// LoadState and FindItems never get null, even after null is assigned.
        /// </summary>
        public ApplicationSearchStateItem ControlState
        {
            get
            {
                if (m_controlState == null)
                {
                    m_controlState = new ApplicationSearchStateItem();
                }
                return m_controlState;
            }
            set { m_controlState = value; }
        }

        protected override void CreateChildControls()
        {
            // Clearing first means a repeated call rebuilds the panel and grid columns instead of
            // adding them twice.
            Controls.Clear();
            base.CreateChildControls();

            // Each template gets Owner = this so that, when instantiated, it can store the created
            // inputs and buttons in this control's fields.
            m_searchPanel = new SearchPanel()
            {
                ID = "m_searchPanel",
                CriteriaBoxTemplate = new CriteriaBoxTemplate { Owner = this },
                SelectedItemToolbarTemplate = new SelectedItemToolbarTemplate { Owner = this },
                SearchErrorDomainEvent = global::HierarchyToApplicationIntegration.DomainModel.Events.DomainEvents.SearchError,
                FindItemsDelegate = FindItems,
                LabelClass = "CSS_Label",
                ButtonClass = "CSS_Button"
            };
            // ValidatingCriteria can cancel the search, and ValidatedCriteria saves the criteria
            // so that FindItems reads the values just submitted.
            m_searchPanel.ValidatingCriteria += m_searchPanel_ValidatingCriteria;
            m_searchPanel.ValidatedCriteria += m_searchPanel_ValidatedCriteria;
            Controls.Add(m_searchPanel);

            var resultGrid = m_searchPanel.ResultGrid;
            resultGrid.DataKeyField = "Id";

            GridControlColumn gridColumn = new GridControlColumn();
            gridColumn.Sortable = true;
            gridColumn.Width = 630;
            gridColumn.DataField = "Name";
            gridColumn.HeaderText = PolishResources.ApplicationName;
            resultGrid.Columns.Add(gridColumn);
            // With no sort chosen, the grid sorts by application name.
            resultGrid.DefaultSortColumn = gridColumn.DataField;

            gridColumn = new GridControlColumn();
            gridColumn.Width = 200;
            gridColumn.Sortable = false;
            // The Active column cannot be sorted, and FindItems replaces its raw values with
            // Yes/No text before the grid shows them.
            gridColumn.DataField = "Active";
            gridColumn.HeaderText = PolishResources.Active;
            resultGrid.Columns.Add(gridColumn);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            BindData();
            // Show is hidden on every render after the toolbar template has made it visible, so
            // only Edit is offered.
            m_show.Visible = false;
        }

        protected override void LoadState()
        {
            base.LoadState();

            // Makes sure CreateChildControls has run, so the panel and the template-created fields
            // exist before they are assigned.
            EnsureChildControls();

            m_name.Text = ControlState.Name;
            m_active.SelectedValue = ControlState.ActiveSelectedValue;
            m_searchPanel.ResultPanelVisible = ControlState.ResultPanelVisible;

            var resultGrid = m_searchPanel.ResultGrid;
            // A null flag keeps the grid's current order; true gives "asc" and false gives "desc".
            resultGrid.SortOrder = ControlState.IsSortingAscending.HasValue ? ControlState.IsSortingAscending.Value ? "asc" : "desc" : resultGrid.SortOrder;
            resultGrid.SortName = ControlState.SortByField;
            if (!string.IsNullOrEmpty(ControlState.GridSelectedItem))
            {
                resultGrid.SetSelectedValue(ControlState.GridSelectedItem);
            }

            if (ControlState.RecordPerPage.HasValue)
            {
                // Only positive values are applied, so a stored 0 leaves the grid's own page size
                // in place.
                if (ControlState.RecordPerPage.Value > 0) resultGrid.RecordPerPage = ControlState.RecordPerPage;
            }

            if (ControlState.CurrentPageList.HasValue)
            {
                if (ControlState.CurrentPageList.Value > 0) resultGrid.CurrentPage = ControlState.CurrentPageList;
            }
        }

        protected override void SaveState()
        {
            base.SaveState();

            EnsureChildControls();

            GridControlExt resultGrid = m_searchPanel.ResultGrid;
            ControlState.CurrentPageList = resultGrid.CurrentPage;
            ControlState.Name = m_name.Text;
            ControlState.ActiveSelectedValue = m_active.SelectedValue;
            ControlState.ResultPanelVisible = m_searchPanel.ResultPanelVisible;
            ControlState.SortByField = resultGrid.SortName;
            // A null order is stored as null, and "ASC" in any letter case gives true. Any other
            // string, such as "desc", gives false.
            ControlState.IsSortingAscending = resultGrid.SortOrder == null ? (bool?)null : resultGrid.SortOrder.Equals("asc", StringComparison.OrdinalIgnoreCase);
            ControlState.RecordPerPage = resultGrid.RecordPerPage;
            // Only the first selected value is kept. An empty selection stores null, which
            // LoadState then skips.
            ControlState.GridSelectedItem = resultGrid.SelectedValues.Count > 0 ? resultGrid.SelectedValues[0] : null;
            ControlState.CurrentPageList = resultGrid.CurrentPage;
        }

        /// <summary>
        /// The option values are what FindItems maps to the active filter: "-1" is the default for
        /// all, "0" means active and "1" means inactive.
        /// </summary>
        private void BindData()
        {
            //Active combobox
            m_active.AddOptionDefault("-1", PolishResources.All);
            m_active.AddOption("0", PolishResources.Yes);
            m_active.AddOption("1", PolishResources.No);
        }

        /// <summary>
        /// Navigates only when a row is selected, passing the first selected grid value as
        /// ApplicationID.
        /// </summary>
        private void m_Edit_Click(object sender, EventArgs e)
        {
            if (m_searchPanel.IsRowSelected())
            {
                QueryArgNavigation nav = new QueryArgNavigation();
                nav.Key = "HierarchyToApplicationEdit";
                nav.Params.Add("ApplicationID", m_searchPanel.ResultGrid.SelectedValues[0]);

                MoveNext(nav);
            }
        }

        private void m_Show_Click(object sender, EventArgs e)
        {
            if (m_searchPanel.IsRowSelected())
            {
                QueryArgNavigation nav = new QueryArgNavigation();
                nav.Key = "HierarchyToApplicationEdit";
                nav.Params.Add("ApplicationID", m_searchPanel.ResultGrid.SelectedValues[0]);
                // The extra empty "Show" parameter is the only difference from the Edit
                // navigation.
                nav.Params.Add("Show", "");

                MoveNext(nav);
            }
        }

        /// <summary>
        /// Called by the search panel for each page. When paging is not given, it starts at index 0
        /// and asks for up to Int32.MaxValue rows. The total count comes back from the service
        /// through a_allItemCount.
        /// </summary>
        private DataTable FindItems(int? a_firstIndex, int? a_maxCount, string a_sortedProperty, bool? a_sortAscending, out int a_allItemCount)
        {
            bool? active = new bool?();
            // For example, "0" sets active to true and "1" to false. "-1" or null matches no case,
            // so active stays null and no active filter is passed.
            switch (ControlState.ActiveSelectedValue)
            {
                case "0":
                    active = true;
                    break;

                case "1":
                    active = false;
                    break;
            }

            IEnumerable<ApplicationDT> dt = AppService.Find(ControlState.Name, active, a_firstIndex ?? 0, a_maxCount ?? Int32.MaxValue, a_sortedProperty, a_sortAscending, ConstraintApplications, out a_allItemCount);
            DataTable t = AppService.GetDataTableApplication(dt);
            // Skips the text conversion when the service returns no table or a table without an
            // Active column.
            if (t != null && t.Columns["Active"] != null)
            {
                foreach (DataRow r in t.Rows)
                {
                    bool res;
                    // A DBNull value is not null, and its string form is empty, so TryParse fails
                    // and the row shows No. Likewise "True" gives Yes, while "False" or any
                    // unparsable text gives No.
                    bool.TryParse(r["Active"] != null ? r["Active"].ToString() : "", out res);
                    r["Active"] = res ? PolishResources.Yes : PolishResources.No;
                }
            }
            return t;
        }

        /// <summary>
        /// A name that fails the text box's own validation cancels the search, and its error
        /// message is handed to the panel.
        /// </summary>
        private void m_searchPanel_ValidatingCriteria(object sender, ValidatingCriteriaEventArgs e)
        {
            String errmsg;
            e.Cancel = !m_name.Validate(out errmsg);
            e.Message = errmsg;
        }

        private void m_searchPanel_ValidatedCriteria(object sender, EventArgs e)
        {
            SaveState();
        }

        /// <summary>
        /// Builds one table row with the name label at 15%, the name box at 35%, the active label
        /// at 15% and the active dropdown at 35% of the width.
        /// </summary>
        private class CriteriaBoxTemplate : ITemplate
        {
            public ApplicationSearch Owner;

            public void InstantiateIn(Control container)
            {
                Table criteriaBox = new Table();
                criteriaBox.Width = new Unit(100, UnitType.Percentage);

                TableRow rowFirst = new TableRow();

                TableCell cellFirst = new TableCell();
                cellFirst.Width = new Unit(15, UnitType.Percentage);
                cellFirst.CssClass = "CSS_Label";
                cellFirst.Text = PolishResources.ApplicationName + ":";
                rowFirst.Cells.Add(cellFirst);

                cellFirst = new TableCell();
                cellFirst.Width = new Unit(35, UnitType.Percentage);
                cellFirst.CssClass = "CSS_Label";
                // Storing the box in Owner.m_name is what lets LoadState, SaveState and the
                // validation handler reach it.
                Owner.m_name = new TextBoxControlExt();
                Owner.m_name.ID = "mDBField_name";
                Owner.m_name.Visible = true;
                Owner.m_name.Width = new Unit(100, UnitType.Percentage);
                Owner.m_name.MaxLength = 50;
                Owner.m_name.CssClass = "CSS_TextBox";
                cellFirst.Controls.Add(Owner.m_name);
                rowFirst.Cells.Add(cellFirst);

                cellFirst = new TableCell();
                cellFirst.Width = new Unit(15, UnitType.Percentage);
                cellFirst.CssClass = "CSS_Label";
                cellFirst.Text = PolishResources.Active + ":";
                rowFirst.Cells.Add(cellFirst);

                cellFirst = new TableCell();
                cellFirst.Width = new Unit(35, UnitType.Percentage);
                cellFirst.CssClass = "CSS_Label";
                Owner.m_active = new DropDownListControl();
                Owner.m_active.ID = "mDBField_active";
                Owner.m_active.Width = new Unit(100, UnitType.Percentage);
                Owner.m_active.Visible = true;
                cellFirst.Controls.Add(Owner.m_active);
                rowFirst.Cells.Add(cellFirst);

                criteriaBox.Rows.Add(rowFirst);

                container.Controls.Add(criteriaBox);
            }
        }

        /// <summary>
        /// Creates the Show and Edit buttons and wires them to the owner's click handlers.
        /// OnPreRender later hides Show.
        /// </summary>
        private class SelectedItemToolbarTemplate : ITemplate
        {
            public ApplicationSearch Owner;

            public void InstantiateIn(Control container)
            {
                Owner.m_show = new Button();
                Owner.m_show.ID = "m_Show";
                Owner.m_show.Text = PolishResources.Show;
                Owner.m_show.Visible = true;
                Owner.m_show.CssClass = "CSS_Button";
                Owner.m_show.Click += Owner.m_Show_Click;
                container.Controls.Add(Owner.m_show);

                Owner.m_edit = new Button();
                Owner.m_edit.ID = "m_Edit";
                Owner.m_edit.Text = PolishResources.Edit;
                Owner.m_edit.Visible = true;
                Owner.m_edit.CssClass = "CSS_Button";
                Owner.m_edit.Click += Owner.m_Edit_Click;
                container.Controls.Add(Owner.m_edit);
            }
        }
    }
}
