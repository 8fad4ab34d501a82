/*
 * Provides a search screen for applications: a name text box and two All/Yes/No drop-downs filter
 * a paged, sortable result grid, and toolbar buttons create, view, edit or delete the selected
 * row. CreateChildControls builds a search panel whose three templates create the criteria and
 * button controls and store them in this control's fields, so those fields are usable only after
 * child controls exist. SaveState copies the criteria and grid position into a StateItem and
 * LoadState restores them. FindItems reads the filters from that StateItem, not from the controls.
 * OnPreRender refills the drop-downs and emits the client script that keeps them consistent.
 */
#region

using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Application.ServiceLayer;
using Vip.DomainModel.Events;
using RentaRel.Framework;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Identity.Provider.WebControls.Application.Resources;

#endregion

namespace RentaRel.Identity.Provider.WebControls.Application
{
    /// <summary>
    /// Persists its criteria through IControlState&lt;StateItem&gt;: the ControlState property
    /// holds the data, and the LoadState and SaveState overrides move it to and from the child
    /// controls.
    /// </summary>
    public class ApplicationSearch : ClaimsConfiguration.ClaimDrivenControl, IControlState<StateItem>
    {
        #region Fields

        /// <summary>
        /// Backing field for ControlState. The getter creates it on first read, so ControlState
        /// never returns null.
        /// </summary>
        private StateItem m_ControlState;
        /// <summary>
        /// Confirmation dialog created by SelectedItemToolbarTemplate. BindData points its
        /// ElementID at the Delete button's client id.
        /// </summary>
        private DialogBoxControl m_confirm;

        protected Common.SearchPanel m_searchPanel;
        /// <summary>
        /// Active filter with options "-1" (All), "0" (Yes) and "1" (No). FindItems turns "0" into
        /// true and "1" into false.
        /// </summary>
        protected DropDownListControl m_Active;
        /// <summary>
        /// Name criterion, created by CriteriaBoxTemplate with MaxLength 30 and checked by
        /// m_searchPanel_ValidatingCriteria.
        /// </summary>
        protected Common.TextBoxControlExt m_Name;
        /// <summary>
        /// Published filter with the same "-1", "0" and "1" options as m_Active. Its client change
        /// handler is ChangeActiveOptions.
        /// </summary>
        protected DropDownListControl m_Public;
        protected Button m_Delete;
        protected Button m_Edit;
        protected Button m_New;

        /// <summary>
        /// Created visible by SelectedItemToolbarTemplate, but OnPreRender sets it invisible on
        /// each render.
        /// </summary>
        protected Button m_Show;

        /// <summary>
        /// Message callbacks built once in the constructor. m_Delete_Click registers them against
        /// domain events only for the duration of one removal.
        /// </summary>
        private Action DeleteSuccess;
        private Action Error;
        private Action CannotDelete;

        #endregion

        public bool ApplicationEditable { get; set; }

        public int ApplicationId { get; set; }

        #region Properties

        /// <summary>
        /// Resolved from ObjectBuilder on each access instead of being kept in a field.
        /// </summary>
        private static IApplicationServices AppService
        {
            get { return ObjectBuilder.GetInstance<IApplicationServices>(); }
        }

        #endregion

        #region  Implementatio of IControlState

        /// <summary>
        /// The setter may replace the whole instance. Assigning null makes the next read create a
        /// fresh StateItem with "-1" filter defaults.
        /// </summary>
        public StateItem ControlState
        {
            get
            {
                if (m_ControlState == null)
                {
                    m_ControlState = new StateItem();
                }
                return m_ControlState;
            }

            set { m_ControlState = value; }
        }

        #endregion

        /// <summary>
        /// Each action adds a localized page message at the given severity: one for a successful
        /// delete, one for refusing to delete a published application, and one for a removal error.
        /// </summary>
        public ApplicationSearch()
        {
            Error = () => AddMessage(PolishResources.ErrorOccured, VALIDATOR_TYPE.ERROR);
            DeleteSuccess = () => AddMessage(PolishResources.DeleteApplication, VALIDATOR_TYPE.SUCCESS);
            CannotDelete =
                () => AddMessage(PolishResources.CannotDeletePublishedApplication, VALIDATOR_TYPE.ERROR);
        }

        #region Body

        /// <summary>
        /// Builds the search panel and its three-column result grid. The templates receive Owner =
        /// this so they can fill this control's protected fields.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Clearing first means a repeated call replaces the search panel instead of adding a
            // second one.
            Controls.Clear();
            base.CreateChildControls();
            {
                // FindItemsDelegate hands the panel's paging and sorting arguments to FindItems,
                // which returns the rows for the grid.
                m_searchPanel = new Common.SearchPanel
                {
                    ID = "m_searchPanel",
                    CriteriaBoxTemplate = new CriteriaBoxTemplate {Owner = this},
                    GeneralToolbarTemplate = new GeneralToolbarTemplate {Owner = this},
                    SelectedItemToolbarTemplate = new SelectedItemToolbarTemplate {Owner = this},
                    SearchErrorDomainEvent = DomainEvents.SearchError,
                    FindItemsDelegate = FindItems,
                };
                // Validating can cancel the search when the name is rejected. Validated then runs
                // SaveState, so FindItems sees the newly entered criteria.
                m_searchPanel.ValidatingCriteria += m_searchPanel_ValidatingCriteria;
                m_searchPanel.ValidatedCriteria += m_searchPanel_ValidatedCriteria;
                Controls.Add(m_searchPanel);
                var t_ResultGrid = m_searchPanel.ResultGrid;
                {
                    // Rows are keyed by the Id column. SelectedValues therefore hold application
                    // ids as strings, which the button handlers pass on.
                    t_ResultGrid.DataKeyField = "Id";
                    var t_GridColumn = new GridControlColumn();
                    {
                        // Name is the only sortable column and also the grid's default sort
                        // column.
                        t_GridColumn = new GridControlColumn()
                        {
                            Sortable = true,
                            Width = 470,
                            DataField = "Name",
                            HeaderText = PolishResources.Name
                        };
                        t_ResultGrid.Columns.Add(t_GridColumn);
                        t_ResultGrid.DefaultSortColumn = t_GridColumn.DataField;
                    }
                    // Active and Published display the text columns that FindItems adds, not the
                    // raw boolean columns.
                    t_GridColumn = new GridControlColumn()
                    {
                        Width = 180,
                        Sortable = false,
                        DataField = "ActiveText",
                        HeaderText = PolishResources.Active
                    };
                    t_ResultGrid.Columns.Add(t_GridColumn);
                    t_GridColumn = new GridControlColumn()
                    {
                        Width = 180,
                        Sortable = false,
                        DataField = "PublishText",
                        HeaderText = PolishResources.Published
                    };
                    t_ResultGrid.Columns.Add(t_GridColumn);
                }
            }
        }

        /// <summary>
        /// Runs on each render after the postback events, so the drop-downs are rebuilt from the
        /// criteria saved during this request before the script is registered and Show is hidden.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            BindData();
            RegisterChangeActiveScript();
            m_Show.Visible = false;
        }

        /// <summary>
        /// Restores saved criteria and grid position into the child controls, which must therefore
        /// exist before this runs.
        /// </summary>
        protected override void LoadState()
        {
            base.LoadState();
            this.m_Name.Text = this.ControlState.Name;
            this.m_Active.SelectedValue = this.ControlState.ActiveSelectedValue;
            this.m_Public.SelectedValue = this.ControlState.PublishedSelectedValue;
            this.m_searchPanel.ResultPanelVisible = this.ControlState.ResultPanelVisible;
            var t_ResultGrid = this.m_searchPanel.ResultGrid;
            {
                // A null IsSortingAscending keeps the grid's current order. true gives "asc" and
                // false gives "desc".
                t_ResultGrid.SortOrder = this.ControlState.IsSortingAscending.HasValue
                                             ? this.ControlState.IsSortingAscending.Value ? "asc" : "desc"
                                             : t_ResultGrid.SortOrder;
                t_ResultGrid.SortName = this.ControlState.SortByField;
                // The selection is restored only when a non-empty key was saved.
                if (!string.IsNullOrEmpty(this.ControlState.GridSelectedItem))
                {
                    t_ResultGrid.SetSelectedValue(this.ControlState.GridSelectedItem);
                }
                // Page size and page number are applied only when present and above zero. For
                // example, a saved RecordPerPage of 0 leaves the grid's own page size.
                if (this.ControlState.RecordPerPage.HasValue)
                {
                    if (this.ControlState.RecordPerPage.Value > 0)
                    {
                        t_ResultGrid.RecordPerPage = this.ControlState.RecordPerPage;
                    }
                }
                if (this.ControlState.CurrentPageList.HasValue)
                {
                    if (this.ControlState.CurrentPageList.Value > 0)
                    {
                        t_ResultGrid.CurrentPage = this.ControlState.CurrentPageList;
                    }
                }
            }
        }

        protected override void SaveState()
        {
            base.SaveState();
            // The text is HTML-decoded before storage, so ControlState.Name holds the plain text
            // that FindItems passes to AppService.Find.
            this.ControlState.Name = HttpContext.Current.Server.HtmlDecode(this.m_Name.Text);
            this.ControlState.ActiveSelectedValue = this.m_Active.SelectedValue;
            this.ControlState.PublishedSelectedValue = this.m_Public.SelectedValue;
            this.ControlState.ResultPanelVisible = this.m_searchPanel.ResultPanelVisible;
            var t_ResultGrid = m_searchPanel.ResultGrid;
            {
                // Only the first selected key is kept. An empty selection stores null, which
                // LoadState skips.
                this.ControlState.GridSelectedItem = t_ResultGrid.SelectedValues.Count > 0
                                                         ? t_ResultGrid.SelectedValues[0]
                                                         : null;
                this.ControlState.RecordPerPage = t_ResultGrid.RecordPerPage;
                this.ControlState.CurrentPageList = t_ResultGrid.CurrentPage;
                this.ControlState.SortByField = t_ResultGrid.SortName;
                // Stored as three states: null when the grid has no order, true for "asc" in any
                // letter case, and false for any other string such as "desc".
                this.ControlState.IsSortingAscending = t_ResultGrid.SortOrder == null
                                                           ? (bool?) null
                                                           : t_ResultGrid.SortOrder.Equals("asc",
                                                                                           StringComparison.
                                                                                               OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Client-side copy of the rule in BindData. When Public is set to "1", Active is forced to
        /// "1" and disabled. Any other choice enables Active and resets it to "-1". m_Public calls
        /// this function through OnChangeClient.
        /// </summary>
        private void RegisterChangeActiveScript()
        {
            var t_script = new StringBuilder();
            {
                t_script.Append("<script>");
                t_script.Append("function ChangeActiveOptions()");
                t_script.Append("{");
                t_script.AppendFormat("var selected = {0}.VFW_getSelectedDDL();", CreateJsControlReference(this.m_Public.ClientID));
                t_script.AppendLine("if (selected=='1') {");
                t_script.AppendFormat("{0}.VFW_setSelectedDDL('1');", CreateJsControlReference(this.m_Active.ClientID));
                t_script.AppendFormat("{0}.VFW_setEnableDDL(false);", CreateJsControlReference(this.m_Active.ClientID));
                t_script.AppendLine("} else {");
                t_script.AppendFormat("{0}.VFW_setEnableDDL(true);", CreateJsControlReference(this.m_Active.ClientID));
                t_script.AppendFormat("{0}.VFW_setSelectedDDL('-1');", CreateJsControlReference(this.m_Active.ClientID));
                t_script.Append("}");
                t_script.Append("}");
                t_script.Append("</script>");
                // Registered under the key ChangeActiveOptions. Once that key is registered on the
                // page, later calls add nothing.
                if (!Page.ClientScript.IsClientScriptBlockRegistered("ChangeActiveOptions"))
                {
                    Page.ClientScript.RegisterClientScriptBlock(GetType(), "ChangeActiveOptions",
                                                                t_script.ToString());
                }
            }
        }

        /// <summary>
        /// Wraps a client id in a jQuery id selector. For example, "x_m_Active" becomes
        /// $('#x_m_Active').
        /// </summary>
        private static string CreateJsControlReference(string a_control)
        {
            return string.Format("$('#{0}')", a_control);
        }

        /// <summary>
        /// Active's state is decided from m_Public's posted SelectedValue, which is read before
        /// m_Public's options are added and its selection is reset from ControlState.
        /// </summary>
        private void BindData()
        {
            this.m_Active.AddOptionDefault("-1", PolishResources.All);
            this.m_Active.AddOption("0", PolishResources.Yes);
            this.m_Active.AddOption("1", PolishResources.No);
            // Server-side copy of the ChangeActiveOptions rule: Public "1" locks Active at "1",
            // and otherwise Active is enabled and takes its saved value.
            if (this.m_Public.SelectedValue == "1")
            {
                this.m_Active.SelectedValue = "1";
                this.m_Active.Enabled = false;
            }
            else
            {
                this.m_Active.Enabled = true;
                this.m_Active.SelectedValue = this.ControlState.ActiveSelectedValue;
            }
            this.m_Public.AddOptionDefault("-1", PolishResources.All);
            this.m_Public.AddOption("0", PolishResources.Yes);
            this.m_Public.AddOption("1", PolishResources.No);
            this.m_Public.SelectedValue = this.ControlState.PublishedSelectedValue;
            // Binds the confirmation dialog to the rendered id of the Delete button.
            this.m_confirm.ElementID = this.m_Delete.ClientID;
        }

        /// <summary>
        /// Does nothing unless a grid row is selected.
        /// </summary>
        private void m_Delete_Click(object sender, EventArgs e)
        {
            if (this.m_searchPanel.IsRowSelected())
            {
                // The three registrations are disposed as the using block ends. This ties the
                // success, published and error messages to this one RemoveApplication call.
                using (DomainEvents.ActionSuccess.Register(DeleteSuccess))
                using (DomainEvents.CannotDeletePublishedApplication.Register(CannotDelete))
                using (DomainEvents.RemoveError.Register(Error))
                {
                    // The key is the grid's Id string. Convert.ToInt32 throws if that string is
                    // not numeric.
                    AppService.RemoveApplication(Convert.ToInt32(this.m_searchPanel.ResultGrid.SelectedValues[0]));
                    // Clearing the selection keeps the removed row's key from being saved by
                    // SaveState and selected again by LoadState.
                    this.m_searchPanel.ResultGrid.SelectedValues.Clear();
                }
            }
        }

        /// <summary>
        /// Needs a selected row. Navigates to the ApplicationEdit step with that row's id and
        /// ApplicationEditable "true".
        /// </summary>
        private void m_Edit_Click(object sender, EventArgs e)
        {
            if (this.m_searchPanel.IsRowSelected())
            {
                var t_arg = new QueryArgNavigation
                {
                    Key = "ApplicationEdit",
                    CommandName = "ApplicationEdit",
                };
                t_arg.Params.Add("ID", this.m_searchPanel.ResultGrid.SelectedValues[0]);
                t_arg.Params.Add("ApplicationEditable", "true");
                this.MoveNext(t_arg);
            }
        }

        /// <summary>
        /// Needs no selection. Sends ID "-1" to the ApplicationEdit step with ApplicationEditable
        /// "true".
        /// </summary>
        private void m_New_Click(object sender, EventArgs e)
        {
            var t_arg = new QueryArgNavigation
            {
                Key = "ApplicationEdit",
                CommandName = "ApplicationEdit",
            };
            t_arg.Params.Add("ID", "-1");
            t_arg.Params.Add("ApplicationEditable", "true");
            this.MoveNext(t_arg);
        }

        /// <summary>
        /// Same as m_Edit_Click except that ApplicationEditable is "false".
        /// </summary>
        private void m_Show_Click(object sender, EventArgs e)
        {
            if (this.m_searchPanel.IsRowSelected())
            {
                var t_arg = new QueryArgNavigation
                {
                    Key = "ApplicationEdit",
                    CommandName = "ApplicationEdit",
                };
                t_arg.Params.Add("ID", this.m_searchPanel.ResultGrid.SelectedValues[0]);
                t_arg.Params.Add("ApplicationEditable", "false");
                MoveNext(t_arg);
            }
        }

        /// <summary>
        /// Search callback for the panel. It takes Name and both filters from ControlState; a
        /// filter value of "0" becomes true, "1" becomes false, and anything else, such as the "-1"
        /// default, becomes null. Null paging arguments become index 0 and count int.MaxValue.
        /// </summary>
        private DataTable FindItems(int? a_firstIndex, int? a_maxCount, string a_sortedProperty,
                                    bool? a_sortAscending, out int a_allItemCount)
        {
            bool? t_active = null;
            switch (ControlState.ActiveSelectedValue)
            {
                case "0":
                    t_active = true;
                    break;
                case "1":
                    t_active = false;
                    break;
            }
            bool? t_publish = null;
            switch (ControlState.PublishedSelectedValue)
            {
                case "0":
                    t_publish = true;
                    break;
                case "1":
                    t_publish = false;
                    break;
            }
            var appsDt = AppService.Find(ControlState.Name, t_active, t_publish, a_firstIndex ?? 0, a_maxCount ?? int.MaxValue, a_sortedProperty, a_sortAscending, out a_allItemCount);
            // The found applications are converted into the DataTable that the grid binds to.
            var resultDt = AppService.GetDataTableApplication(appsDt);

            // The text columns are added only when both Active and Published columns exist.
            // Otherwise the table is returned unchanged, and the grid's text columns stay
            // unfilled.
            if (resultDt != null && resultDt.Columns["Active"] != null && resultDt.Columns["Published"] != null)
            {
                resultDt.Columns.Add("ActiveText");
                resultDt.Columns.Add("PublishText");

                foreach (DataRow row in resultDt.Rows)
                {
                    bool active, publish;
                    // TryParse leaves false on failure, so an empty value (such as DBNull, which
                    // gives "") or "abc" displays No, while "True" displays Yes.
                    bool.TryParse(row["Active"] != null ? row["Active"].ToString() : "", out active);
                    bool.TryParse(row["Published"] != null ? row["Published"].ToString() : "", out publish);
                    row["ActiveText"] = active ? PolishResources.Yes : PolishResources.No;
                    row["PublishText"] = publish ? PolishResources.Yes : PolishResources.No;
                }
            }
            return resultDt;
        }

        /// <summary>
        /// Cancels the search when the name text box rejects its value and hands its message to the
        /// panel.
        /// </summary>
        private void m_searchPanel_ValidatingCriteria(object sender, Common.ValidatingCriteriaEventArgs e)
        {
            e.Cancel = !m_Name.Validate(out string message);
            e.Message = message;
        }

        /// <summary>
        /// Copies the current criteria into ControlState once validation has passed.
        /// </summary>
        private void m_searchPanel_ValidatedCriteria(object sender, EventArgs e)
        {
            SaveState();
        }

        #endregion

        #region Template classes

        /// <summary>
        /// Builds a two-row table: Name spans three cells in the first row, and Public and Active
        /// sit side by side in the second. The created controls are assigned to Owner's fields.
        /// </summary>
        private class CriteriaBoxTemplate : ITemplate
        {
            public ApplicationSearch Owner;

            #region ITemplate Members

            public void InstantiateIn(Control container)
            {
                var t_table = new Table();
                t_table.Width = new Unit(100, UnitType.Percentage);
                var t_Row = new TableRow();
                t_table.Rows.Add(t_Row);
                var t_Cell = new TableCell();
                t_Cell.Width = new Unit(15, UnitType.Percentage);
                t_Cell.CssClass = "CSS_Label";
                t_Cell.Text = PolishResources.Name + ":";
                t_Row.Cells.Add(t_Cell);
                t_Cell = new TableCell();
                t_Cell.Width = new Unit(85, UnitType.Percentage);
                t_Cell.ColumnSpan = 3;
                t_Cell.CssClass = "CSS_Text";
                Owner.m_Name = new Common.TextBoxControlExt {ID = "m_tbDBField_Name1", Width = new Unit(97, UnitType.Percentage), MaxLength = 30, CssClass = "CSS_TextBox"};
                t_Cell.Controls.Add(Owner.m_Name);
                t_Row.Cells.Add(t_Cell);
                t_Row = new TableRow();
                t_table.Rows.Add(t_Row);
                t_Cell = new TableCell();
                t_Cell.Width = new Unit(15, UnitType.Percentage);
                t_Cell.CssClass = "CSS_Label";
                t_Cell.Text = PolishResources.Public + ":";
                t_Row.Cells.Add(t_Cell);
                t_Cell = new TableCell();
                t_Cell.Width = new Unit(35, UnitType.Percentage);
                t_Cell.CssClass = "CSS_Label";
                Owner.m_Public = new DropDownListControl {ID = "m_Public"};
                // Changing Public calls the client function emitted by RegisterChangeActiveScript.
                Owner.m_Public.OnChangeClient = "ChangeActiveOptions";
                t_Cell.Controls.Add(Owner.m_Public);
                t_Row.Cells.Add(t_Cell);
                t_Cell = new TableCell();
                t_Cell.Width = new Unit(15, UnitType.Percentage);
                t_Cell.CssClass = "CSS_Label";
                t_Cell.Text = PolishResources.Active + ":";
                t_Row.Cells.Add(t_Cell);
                t_Cell = new TableCell();
                t_Cell.Width = new Unit(35, UnitType.Percentage);
                t_Cell.CssClass = "CSS_Label";
                Owner.m_Active = new DropDownListControl {ID = "m_Active", Visible = true};
                t_Cell.Controls.Add(Owner.m_Active);
                t_Row.Cells.Add(t_Cell);
                container.Controls.Add(t_table);
            }

            #endregion
        }

        /// <summary>
        /// Creates the New button and wires its Click to Owner.m_New_Click.
        /// </summary>
        private class GeneralToolbarTemplate : ITemplate
        {
            public ApplicationSearch Owner;

            #region ITemplate Members

            public void InstantiateIn(Control container)
            {
                Owner.m_New = new Button { ID = "m_New", Text = PolishResources.New, CssClass = "CSS_ButtonWide" };
                Owner.m_New.Click += Owner.m_New_Click;
                container.Controls.Add(Owner.m_New);
            }

            #endregion
        }

        /// <summary>
        /// Creates Delete, the confirmation dialog, Show and Edit, and wires each button to its
        /// handler in Owner. BindData later ties the dialog to Delete's client id.
        /// </summary>
        private class SelectedItemToolbarTemplate : ITemplate
        {
            public ApplicationSearch Owner;

            #region ITemplate Members

            public void InstantiateIn(Control container)
            {
                Owner.m_Delete = new Button { ID = "m_Delete", Text = PolishResources.Delete, Visible = true, CssClass = "CSS_Button" };
                Owner.m_Delete.Click += Owner.m_Delete_Click;
                container.Controls.Add(Owner.m_Delete);
                Owner.m_confirm = new DialogBoxControl {
                    UsePostBack = true,
                    ID = "m_confirm",
                    Visible = true,
                    OKText = PolishResources.Yes,
                    CancelText = PolishResources.Cancel,
                    Title = PolishResources.Confirm,
                    Text = PolishResources.DeleteApplicationConfirm,
                    Type = RentaRel.Framework.Web.Core.WebControls.eDialogType.Confirmation,
                    BoxHeight = 120,
                    Draggable = false,
                    Resizable = false
                };
                container.Controls.Add(Owner.m_confirm);
                Owner.m_Show = new Button { ID = "m_Show", Text = PolishResources.Show, Visible = true, CssClass = "CSS_Button" };
                Owner.m_Show.Click += Owner.m_Show_Click;
                container.Controls.Add(Owner.m_Show);
                Owner.m_Edit = new Button { ID = "m_Edit", Text = PolishResources.Edit, Visible = true, CssClass = "CSS_Button" };
                Owner.m_Edit.Click += Owner.m_Edit_Click;
                container.Controls.Add(Owner.m_Edit);
            }

            #endregion
        }

        #endregion
    }
}
