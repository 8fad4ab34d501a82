/*
 * Provides an abstract search screen for hierarchy elements of type T, built on a SearchPanel with
 * three templates: name, published and active criteria, a new-item toolbar, and a selected-row
 * toolbar. The templates assign the owner's input and button fields when the panel instantiates
 * them, so those fields are only usable after CreateChildControls has run. Criteria and grid
 * settings go into ControlState through SaveState and come back through LoadState and BindData.
 * FindItems turns the stored dropdown codes into filters for the hierarchy service. Deletion first
 * asks the service whether the selected row may be removed.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Hierarchy.DomainModel;
using Hierarchy.ServiceLayer;
using RentaRel.Framework;
using RentaRel.Framework.Web;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.Resources;


namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyBase
{
    using Unit = System.Web.UI.WebControls.Unit;
    public abstract class HierarchyBaseSearch<T> : ClaimDrivenControl, IControlState<StateItemHierarchy> where T : HierarchyElement<T>
    {
        /// <summary>
        /// Builds the criteria table and assigns the owner's m_Name, m_Published and m_Activated,
        /// so Owner must be set before the panel instantiates it.
        /// </summary>
        private class CriteriaBoxTemplate : ITemplate
        {
            public HierarchyBaseSearch<T> Owner;

            public void InstantiateIn(Control container)
            {
                var table = new Table
                    {
                        Width = Unit.Percentage(100.0),
                    };

                var row = new TableRow();
                table.Rows.Add(row);
                var cell = new TableCell();
                row.Controls.Add(cell);
                cell.Width = Unit.Percentage(15.0);
                cell.CssClass = "CSS_Label";
                cell.Text = PolishResources.HierarchyName + ":";

                cell = new TableCell();
                row.Controls.Add(cell);
                cell.Width = Unit.Percentage(85.0);
                cell.CssClass = "CSS_Label";
                cell.ColumnSpan = 3;

                // The name box's ID is fixed so that its posted value maps back to it across
                // requests; MaxLength limits input to 49 characters.
                Owner.m_Name = new TextBoxControlExt();
                Owner.m_Name.ID = "m_Name";
                Owner.m_Name.Width = Unit.Percentage(100.0);
                Owner.m_Name.CssClass = "CSS_TextBox";
                Owner.m_Name.MaxLength = 49;

                cell.Controls.Add(Owner.m_Name);


                row = new TableRow();
                table.Rows.Add(row);
                cell = new TableCell();
                row.Controls.Add(cell);
                cell.Width = Unit.Percentage(15.0);
                cell.CssClass = "CSS_Label";
                cell.Text = PolishResources.HierarchyPublic + ":";

                cell = new TableCell();
                row.Controls.Add(cell);
                cell.CssClass = "CSS_Label";
                cell.Width = Unit.Percentage(35.0);

                // Calling ChangeActiveOptions on client change ties this dropdown to the script
                // that RegisterChangeActiveScript emits.
                Owner.m_Published = new DropDownListControl();
                Owner.m_Published.Width = Unit.Percentage(100.0);
                Owner.m_Published.OnChangeClient = "ChangeActiveOptions";
                cell.Controls.Add(Owner.m_Published);

                cell = new TableCell();
                row.Controls.Add(cell);
                cell.Width = Unit.Percentage(15.0);
                cell.CssClass = "CSS_Label";
                cell.Text = PolishResources.HierarchyActive + ":";

                cell = new TableCell();
                row.Controls.Add(cell);
                cell.CssClass = "CSS_Label";
                cell.Width = Unit.Percentage(35.0);

                Owner.m_Activated = new DropDownListControl();
                Owner.m_Activated.Width = Unit.Percentage(100.0);
                cell.Controls.Add(Owner.m_Activated);

                container.Controls.Add(table);
            }
        }

        /// <summary>
        /// Creates m_New and wires its Click handler whatever the setting is, but adds the button
        /// to the page only when ShowNewHierarchyButton is true.
        /// </summary>
        private class GeneralToolbarTemplate : ITemplate
        {
            public HierarchyBaseSearch<T> Owner;

            public void InstantiateIn(Control container)
            {
                Owner.m_New = new Button
                                  {
                                      ID = "m_New",
                                      Text = PolishResources.NewHierarchy,
                                      CssClass = "CSS_ButtonWide",
                                  };

                Owner.m_New.Click += Owner.m_New_Click;

                if (Owner.ShowNewHierarchyButton)
                    container.Controls.Add(Owner.m_New);
            }
        }

        /// <summary>
        /// Groups Delete, its confirm dialog, Show and Edit in m_editButonPanel, then lets the
        /// subclass append its own buttons through AddButtons.
        /// </summary>
        private class SelectedItemToolbarTemplate : ITemplate
        {
            public HierarchyBaseSearch<T> Owner;

            public void InstantiateIn(Control container)
            {
                Owner.m_editButonPanel = new Panel();

                Owner.m_Delete = new Button
                {
                    ID = "m_Delete",
                    Text = PolishResources.Delete,
                    Visible = true,
                    CssClass = "CSS_Button"
                };
                Owner.m_Delete.Click += Owner.m_Delete_Click;
                Owner.m_editButonPanel.Controls.Add(Owner.m_Delete);

                // The dialog asks for a yes/no confirmation and posts back, which lets
                // m_Delete_Click run on the server after the user answers.
                Owner.m_confirm = new DialogBoxControl
                {
                    UsePostBack = true,
                    ID = "m_confirm",
                    Visible = true,
                    OKText = PolishResources.Yes,
                    CancelText = PolishResources.Cancel,
                    Title = PolishResources.Confirm,
                    Text = PolishResources.DeleteHierarchyConfirm,
                    Type = RentaRel.Framework.Web.Core.WebControls.eDialogType.ConfirmYesNo,
                    BoxHeight = 120,
                    Draggable = false,
                    Resizable = false
                };
                Owner.m_editButonPanel.Controls.Add(Owner.m_confirm);

                Owner.m_Show = new Button
                {
                    ID = "m_Show",
                    Text = PolishResources.Show,
                    Visible = true,
                    CssClass = "CSS_Button"
                };
                Owner.m_Show.Click += Owner.m_Show_Click;
                Owner.m_editButonPanel.Controls.Add(Owner.m_Show);

                Owner.m_Edit = new Button
                {
                    ID = "m_Edit",
                    Text = PolishResources.Edit,
                    Visible = true,
                    CssClass = "CSS_Button"
                };
                Owner.m_Edit.Click += Owner.m_Edit_Click;
                Owner.m_editButonPanel.Controls.Add(Owner.m_Edit);

                container.Controls.Add(Owner.m_editButonPanel);

                Owner.AddButtons(container);
            }
        }

        protected SearchPanel m_searchPanel;
        protected DropDownListControl m_Activated;
        /// <summary>
        /// Holds the persisted search criteria and grid position; the ControlState property creates
        /// it on first read.
        /// </summary>
        protected StateItemHierarchy m_ControlState;
        protected Panel m_editButonPanel;
        protected Panel m_backPanel;

        protected TextBoxControlExt m_Name;
        protected DropDownListControl m_Published;
        protected DialogBoxControl m_confirm;
        protected Button m_New;
        protected Button m_Delete;
        protected Button m_Edit;
        protected Button m_Show;

        /// <summary>
        /// These callbacks post the standard delete success and error messages; subclasses can use
        /// or replace them.
        /// </summary>
        protected Action DeleteSuccess;
        protected Action DeleteError;

        /// <summary>
        /// Subclasses supply the new, show and edit navigation, the first-load setup and any extra
        /// buttons for the selected-row toolbar.
        /// </summary>
        protected abstract void m_New_Click(object sender, EventArgs e);
        protected abstract void m_Show_Click(object sender, EventArgs e);
        protected abstract void m_Edit_Click(object sender, EventArgs e);
        protected abstract void InitHierarchyControl(QueryArgNavigation a_NavigationArg);
        protected abstract void AddButtons(Control a_container);

        public bool ShowNewHierarchyButton { get; set; }

        /// <summary>
        /// Never returns null: the first read creates an empty StateItemHierarchy, so LoadState,
        /// BindData and FindItems can read fields without a null check.
        /// </summary>
        public StateItemHierarchy ControlState
        {
            get
            {
                if (m_ControlState == null)
                {
                    m_ControlState = new StateItemHierarchy();
                }

                return m_ControlState;
            }
            set { m_ControlState = value; }
        }

        /// <summary>
        /// Resolved from ObjectBuilder on every access rather than cached in a field.
        /// </summary>
        protected IHierarchyServices<T> HierarchyService => ObjectBuilder.GetInstance<IHierarchyServices<T>>();

        /// <summary>
        /// Passed to the service search as the restriction list; starts empty.
        /// </summary>
        public ArrayList RestrictHierarchies { get; set; }

        protected HierarchyBaseSearch()
        {
            DeleteSuccess = () => AddMessage(PolishResources.DeleteHierarchySuccess, VALIDATOR_TYPE.MSG);
            DeleteError = () => AddMessage(PolishResources.DeleteHierarchyError, VALIDATOR_TYPE.ERROR);
            RestrictHierarchies = new ArrayList();
        }

        /// <summary>
        /// Clears any existing children and rebuilds the whole panel. This must run before
        /// LoadState, BindData or the handlers, because the templates are what create the fields
        /// they use.
        /// </summary>
        protected override void CreateChildControls()
        {
            Controls.Clear();

            m_searchPanel = new SearchPanel
            {
                ID = "m_searchPanel",
                CriteriaBoxTemplate = new CriteriaBoxTemplate {Owner = this},
                GeneralToolbarTemplate = new GeneralToolbarTemplate {Owner = this},
                SelectedItemToolbarTemplate = new SelectedItemToolbarTemplate {Owner = this},
                SearchErrorDomainEvent = Hierarchy.DomainModel.DomainEvents.SearchError,
                FindItemsDelegate = FindItems,
                LabelClass = "CSS_Label",
                ButtonClass = "CSS_Button"
            };
            // Validating can cancel a search when the name is invalid; Validated copies the
            // criteria into ControlState before the results are fetched.
            m_searchPanel.ValidatingCriteria += m_searchPanel_ValidatingCriteria;
            m_searchPanel.ValidatedCriteria += m_searchPanel_ValidatedCriteria;
            Controls.Add(m_searchPanel);

            var gridControl = m_searchPanel.ResultGrid;
            // Grid rows are keyed by Id, so SelectedValues holds ids, which m_Delete_Click
            // converts to int.
            gridControl.DataKeyField = "Id";
            gridControl.RecordPerPageOptions = "5, 10";
            var gridControlColumn = new GridControlColumn
            {
                Sortable = true,
                Width = 470,
                DataField = "Name",
                HeaderText = PolishResources.HierarchyName,
            };

            gridControl.Columns.Add(gridControlColumn);
            // Results are sorted by Name unless the saved state supplies another sort column.
            gridControl.DefaultSortColumn = gridControlColumn.DataField;

            gridControlColumn = new GridControlColumn
            {
                Sortable = true,
                Width = 180,
                DataField = "Published",
                HeaderText = PolishResources.HierarchyPublic,
            };
            gridControl.Columns.Add(gridControlColumn);

            gridControlColumn = new GridControlColumn
            {
                Sortable = true,
                Width = 180,
                DataField = "Activated",
                HeaderText = PolishResources.HierarchyActive,
            };
            gridControl.Columns.Add(gridControlColumn);

            m_backPanel = new Panel();
            Controls.Add(m_backPanel);
            base.CreateChildControls();
        }

        /// <summary>
        /// BindData runs late so that it sees the ControlState values restored or saved during this
        /// request. m_Show is hidden on every render.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            BindData();
            RegisterChangeActiveScript();
            m_Show.Visible = false;
        }

        /// <summary>
        /// The subclass setup runs only on the first request; postbacks rely on the restored state
        /// instead.
        /// </summary>
        public override void InitControl(QueryArgNavigation a_NavigationArg)
        {
            base.InitControl(a_NavigationArg);

            if (Page.IsPostBack)
                return;

            InitHierarchyControl(a_NavigationArg);
        }

        /// <summary>
        /// The dropdown values are not set here; BindData applies ControlState.Published and
        /// Activated at pre-render.
        /// </summary>
        protected override void LoadState()
        {
            base.LoadState();

            m_Name.Text = ControlState.Name;
            m_searchPanel.ResultPanelVisible = ControlState.ResultPanelVisible;
            var resultGrid = m_searchPanel.ResultGrid;

            // A null IsSortingAscending keeps the grid's current order; true becomes "asc" and
            // false becomes "desc".
            resultGrid.SortOrder = ControlState.IsSortingAscending.HasValue ? ControlState.IsSortingAscending.Value ? "asc" : "desc" : resultGrid.SortOrder;
            resultGrid.SortName = ControlState.SortByField;
            if (!string.IsNullOrEmpty(ControlState.GridSelectedItem))
            {
                resultGrid.SetSelectedValue(ControlState.GridSelectedItem);
            }

            // Page size and page number are applied only when stored and positive, so a null or 0
            // leaves the grid's defaults in place.
            if (ControlState.RecordPerPage.HasValue)
            {
                if (ControlState.RecordPerPage.Value > 0)
                {
                    resultGrid.RecordPerPage = ControlState.RecordPerPage;
                }
            }

            if (ControlState.CurrentPage.HasValue)
            {
                if (ControlState.CurrentPage.Value > 0)
                {
                    resultGrid.CurrentPage = ControlState.CurrentPage;
                }
            }
        }

        /// <summary>
        /// Captures the criteria and grid position into ControlState, which FindItems and the next
        /// LoadState read.
        /// </summary>
        protected override void SaveState()
        {
            base.SaveState();

            ControlState.Name = m_Name.Text;
            ControlState.Activated = m_Activated.SelectedValue;
            ControlState.Published = m_Published.SelectedValue;

            ControlState.ResultPanelVisible = m_searchPanel.ResultPanelVisible;

            var resultGrid = m_searchPanel.ResultGrid;
            ControlState.SortByField = resultGrid.SortName;
            // The comparison ignores case, so "ASC" gives true and "desc" gives false; a null
            // SortOrder gives null, which LoadState treats as "keep the current order".
            ControlState.IsSortingAscending = resultGrid.SortOrder?.Equals("asc", StringComparison.OrdinalIgnoreCase);
            ControlState.RecordPerPage = resultGrid.RecordPerPage;
            // Only the first selected key is kept, or null when nothing is selected.
            ControlState.GridSelectedItem = resultGrid.SelectedValues.Count > 0 ? resultGrid.SelectedValues[0] : null;
            ControlState.CurrentPage = resultGrid.CurrentPage;
        }

        private void RegisterChangeActiveScript()
        {
            //Disable Activated combobox when Published combobox is No.
            //Cannot activate non-published items.
            var jsScript = new StringBuilder();

            // The emitted function works on the published code: for '1' it forces Activated to '1'
            // and disables it; otherwise it re-enables Activated and resets it to '-1' (All).
            jsScript.Append("<script>");
            jsScript.Append("function ChangeActiveOptions()");
            jsScript.Append("{");

            jsScript.AppendFormat("var selected = {0}.VFW_getSelectedDDL();", CreateJsControlReference(m_Published.ClientID));
            jsScript.AppendLine("if (selected=='1') {");
            jsScript.AppendFormat("{0}.VFW_setSelectedDDL('1');", CreateJsControlReference(m_Activated.ClientID));
            jsScript.AppendFormat("{0}.VFW_setEnableDDL(false);", CreateJsControlReference(m_Activated.ClientID));
            jsScript.AppendLine("} else {");
            jsScript.AppendFormat("{0}.VFW_setEnableDDL(true);", CreateJsControlReference(m_Activated.ClientID));
            jsScript.AppendFormat("{0}.VFW_setSelectedDDL('-1');", CreateJsControlReference(m_Activated.ClientID));
            jsScript.Append("}");

            jsScript.Append("}");
            jsScript.Append("</script>");

            // The key check avoids adding a second block under this identifier when one is already
            // registered on the page.
            const string scriptIdentifier = "ChangeActiveOptions";
            if (!Page.ClientScript.IsClientScriptBlockRegistered(scriptIdentifier))
            {
                Page.ClientScript.RegisterClientScriptBlock(GetType(), scriptIdentifier, jsScript.ToString());
            }
        }

        /// <summary>
        /// Builds a jQuery id selector, for example "ctl00_x" becomes $('#ctl00_x').
        /// </summary>
        private static string CreateJsControlReference(string a_control) => $"$('#{a_control}')";

        /// <summary>
        /// Codes are shared by both dropdowns: "-1" is All, "0" is Yes and "1" is No. FindItems
        /// maps them to null, true and false.
        /// </summary>
        private void BindData()
        {
            m_Activated.AddOptionDefault("-1", PolishResources.All);
            m_Activated.AddOption("0", PolishResources.Yes);
            m_Activated.AddOption("1", PolishResources.No);

            // Mirrors the client script on the server, so a saved published value of "1" renders
            // Activated locked to "1".
            if ( ControlState.Published == "1" )
            {
                m_Activated.SelectedValue = "1";
                m_Activated.Enabled = false;
            }
            else
            {
                m_Activated.SelectedValue = ControlState.Activated;
                m_Activated.Enabled = true;
            }
            
            m_Published.AddOptionDefault("-1", PolishResources.All);
            m_Published.AddOption("0", PolishResources.Yes);
            m_Published.AddOption("1", PolishResources.No);
            m_Published.SelectedValue = ControlState.Published;
            // Links the confirm dialog to the delete button's client id.
            m_confirm.ElementID = m_Delete.ClientID;
        }

        /// <summary>
        /// Replaces the boolean Activated and Published cells with Yes/No text for display, and
        /// only when both columns exist. For example, "True" becomes Yes, while "False", an empty
        /// value or any unparsable text becomes No, because a failed TryParse leaves false.
        /// </summary>
        protected static void ChangeColumnsText(DataTable a_unitDT)
        {
            if (a_unitDT.Columns["Activated"] != null && a_unitDT.Columns["Published"] != null)
            {
                foreach (DataRow row in a_unitDT.Rows)
                {
                    bool value;
                    bool.TryParse(row["Activated"] != null ? row["Activated"].ToString() : "", out value);
                    row["Activated"] = value ? PolishResources.Yes : PolishResources.No;

                    bool value2;
                    bool.TryParse(row["Published"] != null ? row["Published"].ToString() : "", out value2);
                    row["Published"] = value2 ? PolishResources.Yes : PolishResources.No;
                }
            }
        }

        /// <summary>
        /// Does nothing when no row is selected. Otherwise it asks the service whether the selected
        /// id may be removed and removes it only if allowed. In both cases the message returned by
        /// the validation is shown, as an error or as a notice.
        /// </summary>
        private void m_Delete_Click(object sender, EventArgs e)
        {
            if (m_searchPanel.IsRowSelected())
            {
                var domainEvent = new DomainModelEvents.DomainEvent();
                var resultRemoveValidation = HierarchyService.RemoveHierarchyValidation(Convert.ToInt32(m_searchPanel.ResultGrid.SelectedValues[0]));

                bool ifCanBeDeleted = resultRemoveValidation.Item1;
                string message = resultRemoveValidation.Item2;

                if (!ifCanBeDeleted)
                    domainEvent.SetCallback(() => AddMessage(message, VALIDATOR_TYPE.ERROR));
                else
                {
                    HierarchyService.RemoveHierarchy(Convert.ToInt32(m_searchPanel.ResultGrid.SelectedValues[0]));
                    domainEvent.SetCallback(() => AddMessage(message, VALIDATOR_TYPE.MSG));
                    // Clearing the selection keeps the removed id from being restored as the
                    // selected row on the next SaveState/LoadState cycle.
                    m_searchPanel.ResultGrid.SelectedValues.Clear();
                }

                // The message is shown through the domain event's callback instead of being added
                // directly.
                domainEvent.RaiseMessage();
            }
        }

        /// <summary>
        /// Serves as the SearchPanel's paging callback. It filters by the criteria stored in
        /// ControlState rather than by the live controls, and returns a display-ready table along
        /// with the total count through a_allItemCount.
        /// </summary>
        protected virtual DataTable FindItems(int? a_firstIndex, int? a_maxCount, string a_sortedProperty, bool? a_sortAscending, out int a_allItemCount)
        {
            bool? activated = null;
            // "0" becomes true and "1" becomes false; "-1" or any other value leaves null, which
            // applies no active filter.
            switch (ControlState.Activated)
            {
                case "0":
                    activated = true;
                    break;
                case "1":
                    activated = false;
                    break;

            }

            bool? published = null;
            // Uses the same mapping as Activated: "0" means published, "1" means unpublished, and
            // anything else leaves the filter off.
            switch (ControlState.Published)
            {
                case "0":
                    published = true;
                    break;
                case "1":
                    published = false;
                    break;
            }

            var hierarchyList = HierarchyService.GetHierarchiesByParametersWithRestrictions(ControlState.Name,
                                                                                            published,
                                                                                            activated,
                                                                                            a_firstIndex,
                                                                                            a_maxCount,
                                                                                            a_sortedProperty,
                                                                                            a_sortAscending,
                                                                                            out a_allItemCount,
                                                                                            null,
                                                                                            RestrictHierarchies);
            var dataTable = HierarchyService.GetDataTableHierarchies(hierarchyList);

            // A null table is returned as it is, without the Yes/No conversion.
            if (dataTable != null)
                ChangeColumnsText(dataTable);

            return dataTable;
        }
        /// <summary>
        /// Cancels the search when the name box fails validation and passes its reason on as the
        /// panel's message.
        /// </summary>
        private void m_searchPanel_ValidatingCriteria(object sender, ValidatingCriteriaEventArgs e)
        {
            bool flag = m_Name.Validate(out string a_reason);
            e.Cancel = !flag;
            e.Message = a_reason;
        }

        /// <summary>
        /// Stores the accepted criteria so that FindItems, which reads ControlState, uses them.
        /// </summary>
        private void m_searchPanel_ValidatedCriteria(object sender, EventArgs e)
        {
            SaveState();
        }
    }
}
