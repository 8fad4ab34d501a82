/*
 * Shows the known object types in a paged, sortable search grid and, when a row is selected, moves
 * to the next step with that row's ObjectType as the navigation parameter. CreateChildControls
 * builds the panel and its two columns. LoadState pushes the saved sort, selection, page size and
 * page into the grid, and SaveState copies them back into ControlState, so coming back to this
 * step restores the grid. The grid pulls its rows through FindItems, and the Edit button comes
 * from a nested toolbar template that stores it in the owner's field and wires its click.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

using Attribute.ServiceLayer.DataTransfer;

using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Framework.Web.WebControls;

using Attribute.ServiceLayer.Interfaces;
using RentaRel.Framework;
using RentaRel.Identity.Provider.WebControls.Attribute.Resources;
using RentaRel.Identity.Provider.WebControls.Common;

namespace RentaRel.Identity.Provider.WebControls.Attribute.Attribute {
    public class AttributeObjectTypeSearch : AttributeModuleControl, IControlState<StateItemAttribute> {
        private StateItemAttribute m_state;
        SearchPanel m_searchPanel;
        Button m_edit;

        private static IAttributeConfigurationServices ConfigurationServices {
            get { return ObjectBuilder.GetInstance<IAttributeConfigurationServices>(); }
        }

        public StateItemAttribute ControlState {
            get {
                if (this.m_state == null) this.m_state = new StateItemAttribute();
                return m_state;
            }
            set { m_state = value; }
        }

        protected override void CreateChildControls() {
            // Clearing first keeps a second build from adding a duplicate panel.
            this.Controls.Clear();

            this.m_searchPanel = new SearchPanel {
                ID = "m_searchPanel",
                SelectedItemToolbarTemplate = new SelectedItemToolbarTemplate { Owner = this },
                FindItemsDelegate = FindItems,
                KeepEmptyResultPanelVisible = true
            };
            this.Controls.Add(this.m_searchPanel);

            var gc = this.m_searchPanel.ResultGrid;
            // With ObjectType as the data key, selected values are type identifiers, which
            // m_edit_Click passes on and AttributeEditOrder parses as a GUID.
            gc.DataKeyField = "ObjectType";
            gc.RecordPerPageOptions = "5, 10";

            GridControlColumn col = new GridControlColumn();
            col.Sortable = true;
            col.Width = 420;
            col.DataField = "Description";
            col.HeaderText = PolishResources.NameTypeObject;
            gc.Columns.Add(col);

            // The grid sorts by the description column until the user or saved state chooses
            // otherwise.
            gc.DefaultSortColumn = col.DataField;
            col = new GridControlColumn();
            col.Sortable = true;
            col.Width = 420;
            col.DataField = "ObjectType";
            col.HeaderText = PolishResources.IdentifierTypeObject;
            gc.Columns.Add(col);
        }

        protected override void LoadState() {
            base.LoadState();
            // Makes sure m_searchPanel exists even if state is loaded before the child controls
            // are built.
            this.EnsureChildControls();

            var gc = this.m_searchPanel.ResultGrid;
            // A null saved direction keeps the grid's current order; true becomes "asc" and false
            // becomes "desc".
            gc.SortOrder = this.ControlState.IsSortingAscending == null ? gc.SortOrder : this.ControlState.IsSortingAscending.Value ? "asc" : "desc";
            gc.SortName = this.ControlState.SortByField;
            if (!string.IsNullOrEmpty(this.ControlState.GridSelectedItem))
                gc.SetSelectedValue(this.ControlState.GridSelectedItem);
            // Page size and current page are applied only when saved and positive, so null or 0
            // leaves the grid's own values.
            if (this.ControlState.RecordPerPage != null)
                if (this.ControlState.RecordPerPage.Value > 0)
                    gc.RecordPerPage = this.ControlState.RecordPerPage;
            if (this.ControlState.CurrentPageList != null)
                if (this.ControlState.CurrentPageList.Value > 0)
                    gc.CurrentPage = this.ControlState.CurrentPageList;
        }

        protected override void SaveState() {
            base.SaveState();
            this.EnsureChildControls();
            var gc = this.m_searchPanel.ResultGrid;
            this.ControlState.SortByField = gc.SortName;
            // A null SortOrder is saved as null; "asc" in any case gives true, and any other text,
            // such as "desc", gives false.
            this.ControlState.IsSortingAscending = gc.SortOrder != null ? gc.SortOrder.Equals("asc", StringComparison.OrdinalIgnoreCase) : (bool?)null;
            this.ControlState.RecordPerPage = gc.RecordPerPage;
            // Only the first selected value is kept, or null when nothing is selected.
            this.ControlState.GridSelectedItem = gc.SelectedValues.Count > 0 ? gc.SelectedValues[0] : null;
            this.ControlState.CurrentPageList = gc.CurrentPage;
        }

        void m_edit_Click(object sender, EventArgs e) {
            // Without a selected row the click does nothing.
            if (this.m_searchPanel.IsRowSelected()) {
                QueryArgNavigation qanEdit = new QueryArgNavigation();
                qanEdit.Params.Add("ObjectType", this.m_searchPanel.ResultGrid.SelectedValues[0]);
                this.MoveNext(qanEdit);
            }
        }

        private DataTable FindItems(int? a_firstIndex, int? a_maxCount, string a_sortedProperty, bool? a_sortAscending, out int a_allItemCount) {
            // A null first index becomes 0 and a null count becomes Int32.MaxValue, so an unpaged
            // call asks for every row; the total count goes back to the grid through the out
            // parameter.
            var hd = ConfigurationServices.GetAttributeObjects(null, null, a_firstIndex ?? 0, a_maxCount ?? Int32.MaxValue, a_sortedProperty, a_sortAscending, out a_allItemCount);
            return ConfigurationServices.GetDataTableAttributes(hd);
        }


        /// <summary>
        /// The search panel calls InstantiateIn to fill its selected-item toolbar; Owner must be
        /// set first, as CreateChildControls does.
        /// </summary>
        private class SelectedItemToolbarTemplate : ITemplate {
            public AttributeObjectTypeSearch Owner;

            public void InstantiateIn(Control container) {
                // Stores the new button in the owner's field, so m_edit refers to the button that
                // was last placed in the toolbar.
                this.Owner.m_edit = new Button();
                this.Owner.m_edit.ID = "m_Edit";
                this.Owner.m_edit.Text = PolishResources.Edit;
                this.Owner.m_edit.CssClass = this.Owner.CssButton;
                this.Owner.m_edit.Click += Owner.m_edit_Click;
                container.Controls.Add(this.Owner.m_edit);
            }
        }
    }
}
