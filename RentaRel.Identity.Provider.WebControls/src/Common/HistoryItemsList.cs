/*
 * Shows a paged, sortable grid of history entries for one object. The object is identified by the
 * Id and ObjectType navigation parameters, which are read only on the first request and kept in
 * ViewState across postbacks. CreateChildControls places a four-column GridControlExt and a Back
 * button in a table. The grid's Refresh event calls m_historyGrid_RefreshExt, which turns the page
 * number into a start index and asks the history service for one page of items plus the total
 * count. The service then converts those items into the DataTable the grid binds to. The Back
 * button returns through MovePrev.
 */
using System;
using System.Collections.Generic;
using System.Data;
using History.ServiceLayer;
using History.ServiceLayer.DataTransfer;
using History.ServiceLayer.Interface;
using RentaRel.Framework;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Common.Resources;

namespace RentaRel.Identity.Provider.WebControls.Common
{
    /// <summary>
    /// Class reperesents history items list
    /// </summary>
    internal class HistoryItemsList : NavigableMessageControl, ICBaseControl
    {
        #region Properties
        public string QueryParams { get; set; }
        /// <summary>
        /// Kept in ViewState because InitControl returns early on postbacks. It is null when the
        /// parameter is missing or not a whole number.
        /// </summary>
        private int? Id
        {
            get { return ((int?) (ViewState["Id"])); }
            set { ViewState["Id"] = value; }
        }

        private string ObjectType
        {
            get { return ((string)(ViewState["ObjectType"])); }
            set { ViewState["ObjectType"] = value; }
        }

        /// <summary>
        /// ObjectBuilder is asked for the service on every access, so this value is not cached on
        /// the control.
        /// </summary>
        private static IHistoryService HistoryServices
        {
            get { return ObjectBuilder.GetInstance<IHistoryService>(); }
        }
        #endregion
        #region Controls
        protected GridControlExt m_historyGrid;
        protected System.Web.UI.WebControls.Button m_prev;
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="HistoryItemsList"/> class.
        /// </summary>
        public HistoryItemsList()
        {
            m_historyGrid = new GridControlExt();
            m_prev = new System.Web.UI.WebControls.Button();
        }
        #endregion

        public override void InitControl(RentaRel.Framework.Web.Core.Navigation.QueryArgNavigation a_NavigationArg)
        {
            // On postbacks, Id and ObjectType already come from ViewState.
            if (Page.IsPostBack)
                return;

            if (a_NavigationArg.Params.ContainsKey("Id"))
            {
                int a;
                // For example, "42" gives 42 and "abc" gives null.
                Id = int.TryParse(a_NavigationArg.Params["Id"], out a) ? a : (int?) null;
            }

            if (a_NavigationArg.Params.ContainsKey("ObjectType"))
            {
                try
                {
                    // A parameter present with a null value is stored as an empty string, not as
                    // null.
                    ObjectType = a_NavigationArg.Params["ObjectType"]!=null? a_NavigationArg.Params["ObjectType"].ToString():string.Empty;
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

        #region Methods
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            System.Web.UI.WebControls.Table table = new System.Web.UI.WebControls.Table();
            System.Web.UI.WebControls.TableRow row = new System.Web.UI.WebControls.TableRow();
            var cell = new System.Web.UI.WebControls.TableCell();

            table.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            table.Rows.Add(row);
            row.Cells.Add(cell);

            // Setting the key field to "Id" makes GridControlExt store each row's Id in session,
            // and later selections are checked against that list.
            m_historyGrid.DataKeyField = "Id";
            m_historyGrid.RecordPerPageOptions = "5, 10, 15, 25";
            m_historyGrid.Width = 840;

            GridControlColumn historyColumnID = new GridControlColumn();
            historyColumnID.Sortable = true;
            historyColumnID.Width = 50;
            historyColumnID.DataField = "Id";
            historyColumnID.HeaderText = "ID";
            m_historyGrid.Columns.Add(historyColumnID);

            GridControlColumn historyColumnCreator = new GridControlColumn();
            historyColumnCreator.Sortable = true;
            historyColumnCreator.Width = 75;
            historyColumnCreator.DataField = "AccountLogin";
            historyColumnCreator.HeaderText = "Twórca";
            m_historyGrid.Columns.Add(historyColumnCreator);

            GridControlColumn historyColumnCreated = new GridControlColumn();
            historyColumnCreated.Sortable = true;
            historyColumnCreated.Width = 150;
            historyColumnCreated.DataField = "Created";
            historyColumnCreated.HeaderText = "Stworzono";
            m_historyGrid.Columns.Add(historyColumnCreated);

            GridControlColumn historyColumnChanges = new GridControlColumn();
            historyColumnChanges.Sortable = true;
            historyColumnChanges.Width = 565;
            historyColumnChanges.DataField = "Changes";
            historyColumnChanges.HeaderText = "Zmiany";
            m_historyGrid.Columns.Add(historyColumnChanges);
            
            // The Changes column is the fallback whenever the requested sort field is not one of
            // these four columns.
            m_historyGrid.DefaultSortColumn = historyColumnChanges.DataField;
            

            m_historyGrid.Visible = true;
            // This handler supplies the data for every page the grid requests.
            m_historyGrid.Refresh += m_historyGrid_RefreshExt;
            m_historyGrid.DataBind();

            // The table's first row keeps an empty cell; the grid goes into this second row.
            row = new System.Web.UI.WebControls.TableRow();
            cell = new System.Web.UI.WebControls.TableCell();

            table.Rows.Add(row);
            row.Cells.Add(cell);
            cell.Controls.Add(m_historyGrid);
            Controls.Add(table);

            m_prev.Text = PolishResources.Back;
            m_prev.Style["float"] = "right";
            m_prev.CssClass = "CSS_Button";
            Controls.Add(m_prev);
        }

        private void m_historyGrid_RefreshExt(out int a_allItemCount, out DataTable a_dataSource, int a_pageSize, int a_pageNumber, string a_sortedColumnName, string a_sortOrder, IDictionary<string, string> a_params)
        {
            // Page numbers start at 1: page 3 with page size 10 gives first index 20. Any sort
            // order other than "asc" in any case, such as "desc", sorts descending.
            a_dataSource = FindItems(
                (a_pageNumber - 1) * a_pageSize,
                a_pageSize,
                a_sortedColumnName,
                a_sortOrder.Equals("asc", StringComparison.OrdinalIgnoreCase),
                out a_allItemCount
                );
        }

        private DataTable FindItems(
            int? a_firstIndex,
            int? a_maxCount,
            string a_sortedProperty,
            bool? a_sortAscending,
            out int a_allItemCount)
        {
            DataTable table = new DataTable();
            table.Locale = System.Globalization.CultureInfo.CurrentCulture;

            a_allItemCount = 0;

            // The service also fills in the total item count, which the grid uses for its paging
            // figures.
            IEnumerable<JoinedHistoryItemDT> dataContract =
                HistoryServices.GetHistoryItems(
                    Id,
                    ObjectType,
                    a_firstIndex,
                    a_maxCount,
                    a_sortedProperty,
                    a_sortAscending,
                    out a_allItemCount
                );

            return HistoryServices.GetDataTableHistory(dataContract);
        }
        #endregion

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The handler is attached in OnInit on every request, so the Click raised by a
            // postback finds it.
            m_prev.Click += m_prev_Click;
        }

        void m_prev_Click(object sender, EventArgs e)
        {
            // Goes back through the navigator with a null argument.
            MovePrev(null);
        }

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
