/*
 * Lists the attribute templates set up for one object type in a paged, sortable grid, and sends
 * the user on to edit, create, delete or design them. InitControl reads the object type from a
 * navigation parameter on the first request and keeps it in ViewState. FindItems, the delete
 * handler and the navigation handlers then read it on later postbacks. CreateChildControls builds
 * the layout and the SearchPanel, and the panel's selected-item toolbar template creates the
 * delete and edit buttons and the confirmation dialog and stores them on this control. SaveState
 * copies the grid's sort, page size, page and selection into a StateItemAttribute, and LoadState
 * pushes them back into the grid.
 */
using RentaRel.Framework;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Attribute.Resources;
using RentaRel.Identity.Provider.WebControls.Common;
using Attribute.ServiceLayer.DataTransfer;
using Attribute.ServiceLayer.Interfaces;
using System.Globalization;

namespace RentaRel.Identity.Provider.WebControls.Attribute.Attribute
{
    public class AttributeSearch : AttributeModuleControl, RentaRel.Framework.Web.Core.Navigation.QueryNavigator.IControlState<StateItemAttribute>
    {
        StateItemAttribute m_controlState;
        SearchPanel m_searchPanel;

        /// <summary>
        /// m_changeOrder, m_edit and m_delete are assigned by SelectedItemToolbarTemplate when the
        /// search panel instantiates it, while m_design, m_new and m_prev are created in
        /// CreateChildControls.
        /// </summary>
        Button m_changeOrder;
        Button m_edit;
        Button m_new;
        Button m_prev;
        Button m_delete;
        Button m_design;

        ///<summary> the confirmation dialog for deletion</summary>
        protected DialogBoxControl m_confirm;

        AttributeInfoTable m_attributeInfoTable;
        bool disposed;

        /// <summary>
        /// Resolves the service through ObjectBuilder on each access; no instance is held in a
        /// field.
        /// </summary>
        private static IAttributeConfigurationServices AttributeConfigurationServices
        {
            get { return ObjectBuilder.GetInstance<IAttributeConfigurationServices>(); }
        }

        public StateItemAttribute ControlState
        {
            get
            {
                // Created on first read, so LoadState and SaveState can dereference ControlState
                // even if the navigator never assigned one.
                if (m_controlState == null)
                {
                    m_controlState = new StateItemAttribute();
                }
                return m_controlState;
            }
            set
            {
                m_controlState = value;
            }
        }

        private Guid? ObjectType
        {
            get
            {
                // The Guid? is stored as-is and read back through ToString and the Guid
                // constructor; an unset entry yields null.
                return ViewState["ObjectType"] == null ? (Guid?)null : new Guid(ViewState["ObjectType"].ToString());
            }
            set
            {
                ViewState["ObjectType"] = value;
            }
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();

            Table tableRoot = new Table();
            TableRow tableRow = new TableRow();
            TableCell tableCell = new TableCell();

            tableRoot.Width = new Unit(100, UnitType.Percentage);
            tableRoot.Rows.Add(tableRow);
            tableRow.Cells.Add(tableCell);

            m_attributeInfoTable = new AttributeInfoTable();
            tableCell.Controls.Add(m_attributeInfoTable.AttributeInfo);

            // Dodajemy wiersz z naglowkiem systemu
            tableRow = new TableRow();
            tableCell = new TableCell();
            tableCell.Width = new Unit(100, UnitType.Percentage);

            tableRoot.Rows.Add(tableRow);
            tableRow.Cells.Add(tableCell);

            tableCell.Text = PolishResources.Attributes;
            tableCell.CssClass = CssTitle;
            tableCell.Style[HtmlTextWriterStyle.TextAlign] = "left";

            // The panel asks FindItems for rows, passing paging and sorting values; the two
            // templates supply its toolbars.
            m_searchPanel = new SearchPanel
                                {
                                    ID = "m_searchPanel",
                                    GeneralToolbarTemplate = new GeneralToolbarTemplate { Owner = this },
                                    SelectedItemToolbarTemplate = new SelectedItemToolbarTemplate { Owner = this },
                                    FindItemsDelegate = FindItems,
                                    KeepEmptyResultPanelVisible = true
                                };

            tableRow = new TableRow();
            tableCell = new TableCell();

            tableRoot.Rows.Add(tableRow);
            tableRow.Cells.Add(tableCell);
            tableCell.Controls.Add(m_searchPanel);

            Controls.Add(tableRoot);

            GridControlExt gridTable = m_searchPanel.ResultGrid;

            // With Id as the data key, SelectedValues holds Id values as strings, which the delete
            // handler parses as int and the edit and history handlers pass on as the Id parameter.
            gridTable.DataKeyField = "Id";
            gridTable.RecordPerPageOptions = "5, 10";

            GridControlColumn column = new GridControlColumn { Sortable = true, Width = 420, DataField = "Name", HeaderText = PolishResources.AttributeName };
            gridTable.Columns.Add(column);

            column = new GridControlColumn { Sortable = true, Width = 420, DataField = "Description", HeaderText = PolishResources.AttributeDescription };
            gridTable.Columns.Add(column);

            // column now refers to the Description column, so the default sort is by Description,
            // not Name.
            gridTable.DefaultSortColumn = column.DataField;

            // These three buttons sit after the table in Controls and float right, so in source
            // order Designer ends up rightmost, then New, then Back.
            m_design = new Button { ID = "m_design", Text = PolishResources.Designer, CssClass = CssButton };
            m_design.Style["float"] = "right";
            m_design.Click += m_design_Click;
            Controls.Add(m_design);

            m_new = new Button { ID = "m_new", Text = PolishResources.NewAttribute, CssClass = CssButton };
            m_new.Style["float"] = "right";
            m_new.Click += m_new_Click;
            Controls.Add(m_new);

            m_prev = new Button { ID = "m_prev", Text = PolishResources.Back, CssClass = CssButton };
            m_prev.Style["float"] = "right";
            m_prev.Click += m_prev_Click;
            Controls.Add(m_prev);
        }

        public override void InitControl(QueryArgNavigation a_navigationArg)
        {
            base.InitControl(a_navigationArg);

            // On postbacks ObjectType comes back from ViewState, so the navigation parameter is
            // parsed only on the first request.
            if (Page.IsPostBack)
                return;

            if (a_navigationArg != null && a_navigationArg.Params.ContainsKey("ObjectType"))
            {
                try
                {
                    // A null parameter value throws ArgumentNullException and a malformed one
                    // throws FormatException; both are caught below, leaving ObjectType null so
                    // FindItems returns an empty table.
                    ObjectType = new Guid(a_navigationArg.Params["ObjectType"]);

                    int totalItems;
                    // Asks for one item from index 0 with no name filter or sorting, and uses only
                    // the first result to fill the header's type and description labels.
                    AttributeObjectTypeDT attributeObject = AttributeConfigurationServices.GetAttributeObjects(ObjectType, null, 0, 1, null, null, out totalItems).FirstOrDefault();
                    if (attributeObject != null)
                    {
                        m_attributeInfoTable.ObjectType.Text = attributeObject.ObjectType.ToString();
                        m_attributeInfoTable.ObjectName.Text = attributeObject.Description;
                    }

                }
                catch (ArgumentNullException)
                {
                    ObjectType = null;
                }
                catch (FormatException)
                {
                    ObjectType = null;
                }
            }
        }

        protected override void LoadState()
        {
            base.LoadState();

            EnsureChildControls();

            GridControlExt gridTable = m_searchPanel.ResultGrid;

            // A stored true becomes "asc", false becomes "desc", and null keeps whatever sort
            // order the grid already has.
            gridTable.SortOrder = ControlState.IsSortingAscending.HasValue ? (ControlState.IsSortingAscending.Value ? "asc" : "desc") : gridTable.SortOrder;

            gridTable.SortName = ControlState.SortByField;

            if (!string.IsNullOrEmpty(ControlState.GridSelectedItem))
            {
                gridTable.SetSelectedValue(ControlState.GridSelectedItem);
            }

            // Null, zero or negative stored values leave the grid's own page size and page
            // untouched.
            if (ControlState.RecordPerPage.HasValue && (ControlState.RecordPerPage.Value > 0))
            {
                gridTable.RecordPerPage = ControlState.RecordPerPage;
            }

            if (ControlState.CurrentPageList.HasValue && (ControlState.CurrentPageList.Value > 0))
            {
                gridTable.CurrentPage = ControlState.CurrentPageList;
            }
        }

        protected override void SaveState()
        {
            base.SaveState();

            // Ensures the grid exists even if SaveState runs before anything else has built the
            // child controls.
            EnsureChildControls();

            GridControlExt gridTable = m_searchPanel.ResultGrid;

            ControlState.SortByField = gridTable.SortName;
            // Any non-null sort order equal to "asc" ignoring case maps to true, and any other
            // string maps to false. For example, "ASC" is saved as true and LoadState restores it
            // as "asc".
            ControlState.IsSortingAscending = gridTable.SortOrder != null ? gridTable.SortOrder.Equals("asc", StringComparison.OrdinalIgnoreCase) : (bool?)null;
            ControlState.RecordPerPage = gridTable.RecordPerPage;
            // Only the first selected key is kept, or null when nothing is selected.
            ControlState.GridSelectedItem = (gridTable.SelectedValues.Count > 0 ? gridTable.SelectedValues[0] : null);
            ControlState.CurrentPageList = gridTable.CurrentPage;
        }

        public sealed override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // m_delete and m_confirm exist only after SelectedItemToolbarTemplate has run; here
            // the dialog is given the delete button's rendered client ID.
            m_confirm.ElementID = m_delete.ClientID;
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeated calls do nothing. The finalizer path (disposing
            // false) only sets the flag, and the info table and base are disposed only on the
            // explicit Dispose path.
            if (!disposed)
            {
                if (disposing)
                {
                    if (m_attributeInfoTable != null)
                    {
                        m_attributeInfoTable.Dispose();
                    }
                    base.Dispose();
                }
                disposed = true;
            }
        }

        ~AttributeSearch()
        {
            Dispose(false);
        }

        private void m_delete_Click(object sender, EventArgs e)
        {
            if (m_searchPanel.IsRowSelected())
            {
                int attributeId;
                Guid? objectType = ObjectType;
                // Nothing happens unless an object type is known and the selected key parses as an
                // int, for example "42" to 42.
                if (objectType.HasValue && int.TryParse(m_searchPanel.ResultGrid.SelectedValues[0], out attributeId))
                {
                    // Each domain-event registration is scoped by a using block around
                    // RemoveAttribute: Error adds an error message, and ActionSuccess adds a
                    // success message marked VALID.
                    using (global::Attribute.DomainModel.Events.DomainEvents.Error.Register(() => AddMessage(PolishResources.ErrorOccured)))
                    {
                        using (global::Attribute.DomainModel.Events.DomainEvents.ActionSuccess.Register(() => AddMessage(PolishResources.AttributeDeleteSuccess, VALIDATOR_TYPE.VALID)))
                        {
                            AttributeConfigurationServices.RemoveAttribute(ObjectType.Value, attributeId);
                            // Clearing the selection means SaveState stores no selected item
                            // pointing at the removed row.
                            m_searchPanel.ResultGrid.SelectedValues.Clear();
                        }
                    }
                }
            }
        }


        private void m_change_Click(object a_sender, EventArgs a_e)
        {
            QueryArgNavigation arg = new QueryArgNavigation();
            arg.Key = "AttributeEditOrder";
            // ObjectType.Value requires an object type to have been set by InitControl.
            arg.Params.Add("ObjectType", ObjectType.Value.ToString());

            MoveNext(arg);
        }

        private void m_edit_Click(object a_sender, EventArgs a_e)
        {
            if (m_searchPanel.IsRowSelected())
            {
                // No Key is set here, unlike the order, history and designer navigations; only the
                // object type and the selected Id are passed.
                QueryArgNavigation arg = new QueryArgNavigation();
                arg.Params.Add("ObjectType", ObjectType.Value.ToString());
                arg.Params.Add("Id", m_searchPanel.ResultGrid.SelectedValues[0]);

                MoveNext(arg);
            }
        }

        private void m_new_Click(object a_sender, EventArgs a_e)
        {
            QueryArgNavigation arg = new QueryArgNavigation();
            // Same as edit but without an Id parameter.
            arg.Params.Add("ObjectType", ObjectType.Value.ToString());

            MoveNext(arg);

        }

        private void m_prev_Click(object a_sender, EventArgs a_e)
        {
            MovePrev(null);
        }

        private void m_hist_Click(object a_sender, EventArgs a_e)
        {
            if (m_searchPanel.IsRowSelected())
            {
                QueryArgNavigation arg = new QueryArgNavigation();
                // The ObjectType parameter here is the string form of a new AttributeTemplate, not
                // the object type held in ViewState.
                arg.Params.Add("ObjectType", new global::Attribute.DomainModel.AttributeTemplate().ToString());
                arg.Params.Add("Id", m_searchPanel.ResultGrid.SelectedValues[0]);
                arg.Key = "HistoryItemsList";

                MoveNext(arg);
            }
        }

        void m_design_Click(object a_sender, EventArgs a_e)
        {

            QueryArgNavigation arg = new QueryArgNavigation();
            // Passes a null ObjectType parameter when no object type is known.
            arg.Params.Add("ObjectType", ObjectType.HasValue ? ObjectType.ToString() : null);
            arg.Key = "Designer";

            MoveNext(arg);
        }

        /// <summary>
        /// Returns an empty table with a count of 0 when no object type is set. Otherwise the
        /// paging and sort arguments go straight to GetAttributes, which fills a_allItemCount, and
        /// the rows are converted by GetDataTableAttributes, replacing the empty table.
        /// </summary>
        private DataTable FindItems(int? a_firstIndex, int? a_maxCount, string a_sortedProperty, bool? a_sortAscending, out int a_allItemCount)
        {
            DataTable dataTable = new DataTable { Locale = CultureInfo.CurrentCulture };

            a_allItemCount = 0;

            if (ObjectType.HasValue)
            {

                IEnumerable<AttributeTemplateDT> listResult = AttributeConfigurationServices.GetAttributes(ObjectType.Value, null, a_firstIndex, a_maxCount, a_sortedProperty, a_sortAscending, out a_allItemCount);

                dataTable = AttributeConfigurationServices.GetDataTableAttributes(listResult);

            }

            return dataTable;
        }

        /// <summary>
        /// Adds nothing to the general toolbar; Owner is set but not read.
        /// </summary>
        private class GeneralToolbarTemplate : ITemplate
        {
            public AttributeSearch Owner;

            public void InstantiateIn(Control container)
            {
            }
        }

        private class SelectedItemToolbarTemplate : ITemplate
        {
            public AttributeSearch Owner;

            /// <summary>
            /// Builds a div holding the dialog, the delete button and the edit button, and writes
            /// each control into the owner's fields so that its click handlers and OnPreRender can
            /// reach them.
            /// </summary>
            public void InstantiateIn(Control container)
            {

                System.Web.UI.HtmlControls.HtmlGenericControl hgc = new System.Web.UI.HtmlControls.HtmlGenericControl("div");

                this.Owner.m_confirm = new DialogBoxControl
                {
                    ID = "m_confirm",
                    OKText = PolishResources.Yes,
                    CancelText = PolishResources.Cancel,
                    Title = PolishResources.Confirm,
                    Text = PolishResources.DeleteAttributeConfirm,
                    Type = RentaRel.Framework.Web.Core.WebControls.eDialogType.YesNoCancel,
                    BoxHeight = 140,
                    Draggable = false,
                    Resizable = false,
                    UsePostBack = true
                };

                hgc.Controls.Add(this.Owner.m_confirm);

                this.Owner.m_delete = new Button { ID = "m_delete", Text = PolishResources.Delete, CssClass = this.Owner.CssButton };
                this.Owner.m_delete.Click += this.Owner.m_delete_Click;

                hgc.Controls.Add(this.Owner.m_delete);

                this.Owner.m_edit = new Button { ID = "m_Edit", Text = PolishResources.Edit, CssClass = this.Owner.CssButton };
                this.Owner.m_edit.Click += this.Owner.m_edit_Click;
                hgc.Controls.Add(this.Owner.m_edit);

                container.Controls.Add(hgc);

                this.Owner.m_changeOrder = new Button { ID = "m_change", Text = PolishResources.ChangeOrder, CssClass = this.Owner.CssButton };
                this.Owner.m_changeOrder.Click += this.Owner.m_change_Click;

            }
        }
    }

    /// <summary>
    /// AttributeSearch reads and writes only the grid-related properties: page size, selected item,
    /// current page, sort field and sort direction.
    /// </summary>
    public class StateItemAttribute : RentaRel.Framework.Web.Core.Navigation.QueryNavigator.IPersistedState
    {
        public Guid ObjectType { get; set; }
        public int ObjectTypeId { get; set; }
        public int? AttributeId { get; set; }
        public int? RecordPerPage { get; set; }
        public string GridSelectedItem { get; set; }
        public int? CurrentPageList { get; set; }
        public string SortByField { get; set; }
        public bool? IsSortingAscending { get; set; }
    }
}
