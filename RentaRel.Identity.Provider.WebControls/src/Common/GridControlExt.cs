/*
 * Extends the grid so that its captions come from the Polish resources and each page of data
 * fetched through RefreshExt has its DataKeyField values stored in session. The session key is the
 * constant prefix followed by the control's ClientID. On a later request, OnInit checks every
 * selected value against that stored list and redirects to the rights-unavailable page if any
 * value is absent. The constructor routes the base Refresh event into m_Grid_Refresh, which
 * forwards the call to RefreshExt and records the keys. When GridPanel is set, OnPreRender
 * registers a HideGrid script and names it as the empty-data handler, so the browser hides the
 * panel when there are no rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Common.Resources;

namespace RentaRel.Identity.Provider.WebControls.Common
{
    /// <summary>
    /// Extended Grid Control
    /// </summary>
    public class GridControlExt : GridControl
    {
        #region Events

        /// <summary>
        /// Handler for refresh control
        /// </summary>
        public GridRefreshHandler<DataTable> RefreshExt { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// The ClientID is appended to this prefix, so each grid keeps its own key list in one
        /// session. For example, ClientID "ctl00_grid" gives the session key "GRID_KEYSctl00_grid".
        /// </summary>
        private const string m_STR_SESSION_KEY_GRID = "GRID_KEYS";

        #endregion

        #region Constructors

        /// <summary>
        /// Default CTOR
        /// </summary>
        public GridControlExt()
        {
            // Subscribing here means every instance sends base refreshes through m_Grid_Refresh,
            // which both fetches the data and stores the page's keys.
            Refresh += m_Grid_Refresh;
        }

        #endregion

        #region Methods

        #region Protected

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Init"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // These are assigned after base.OnInit, so these resource texts replace any captions
            // set during the base init.
            this.NoRecordMsg = PolishResources.NoData;
            this.PageMsg = PolishResources.PageXOfY;
            this.PageStat = PolishResources.DisplayingXToYFromTotalRows;
            this.Procmsg = PolishResources.ProcessingPleaseWait;

            // The check runs only after a refresh has stored a key list for this ClientID. Before
            // that, nothing is in session and selected values are not checked.
            if (ValidateSession)
            {
                ArrayList keys = (ArrayList)this.Page.Session[m_STR_SESSION_KEY_GRID + this.ClientID];
                if (this.SelectedValues.Count > 0)
                {
                    foreach (string item in SelectedValues)
                    {
                        if (!keys.Contains(item))
                        {
                            // The redirect path is built from the application root. TrimEnd stops
                            // a double slash when ApplicationPath is "/", giving
                            // "/Pages/RightUnavailable.aspx". The return stops checking the
                            // remaining items.
                            HttpContext.Current.Response.Redirect(HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/Pages/RightUnavailable.aspx");
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Without a GridPanel no script is registered and OnDataEmpty keeps its existing
            // value.
            if (GridPanel != null)
            {
                RegisterHideGridScript();
                this.OnDataEmpty = "HideGrid";
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Handler of refresh
        /// </summary>
        /// <param name="a_nAllItemCount">Number of rows in dataSource</param>
        /// <param name="a_oDataSource">Wanted datasource</param>
        /// <param name="a_nPageSize">GridControl page size</param>
        /// <param name="a_nRowPosition">GridControl page index</param>
        /// <param name="a_strSortBy">On which row sort grid</param>
        /// <param name="a_strSortOrder">In which direction sort grid</param>
        private void m_Grid_Refresh(out int a_nAllItemCount, out DataTable a_oDataSource, int a_nPageSize, int a_nRowPosition, string a_strSortBy, string a_strSortOrder, IDictionary<string, string> aParams)
        {
            // Out parameters must be set on every path. With no RefreshExt subscriber, the grid
            // receives zero rows and a null source.
            a_nAllItemCount = 0;
            a_oDataSource = null;
            if (RefreshExt != null)
            {
                // A sort field that matches no column's DataField is replaced by DefaultSortColumn
                // before it reaches RefreshExt.
                a_strSortBy = CheckColumn(a_strSortBy);
                // get the fresh data
                RefreshExt(out a_nAllItemCount, out a_oDataSource, a_nPageSize, a_nRowPosition, a_strSortBy, a_strSortOrder, aParams);
                // A new list is built on every refresh, so the session holds only the keys of the
                // page just delivered and the previous page's keys are replaced.
                ArrayList keys = new ArrayList();
                foreach (DataRow row in a_oDataSource.Rows)
                {
                    keys.Add(row[DataKeyField]);
                }
                this.Page.Session[m_STR_SESSION_KEY_GRID + this.ClientID] = keys;
            }
        }

        /// <summary>
        /// Checks the column.
        /// </summary>
        private string CheckColumn(string a_sortBy)
        {
            // Uses an exact, case-sensitive comparison against each column's DataField.
            foreach (IGridColumn column in this.Columns)
            {
                if (column.DataField == a_sortBy)
                    return a_sortBy;
            }
            // For example, sortBy "Foo" with columns "Id" and "Name" returns DefaultSortColumn,
            // which is null if it was never set.
            return DefaultSortColumn;
        }

        protected void RegisterHideGridScript()
        {
            var script = new System.Text.StringBuilder();
            script.AppendLine("<script language=\"javascript\">");
            script.AppendLine("function HideGrid()");
            script.AppendLine("{");
            // The panel's ClientID is written into the script at render time, so the client
            // function looks up the element exactly as it was rendered.
            script.AppendFormat("var panel = document.getElementById('{0}');", GridPanel.ClientID);
            script.AppendLine("if (panel) panel.style.display = 'none';");
            script.AppendLine("}");
            script.AppendLine("</script>");
            if (!Page.ClientScript.IsClientScriptBlockRegistered("HideGrid"))
            {
                // The key "HideGrid" matches the function name that OnPreRender assigns to
                // OnDataEmpty.
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "HideGrid", script.ToString());
            }
        }
        #endregion
        #endregion

        #region Properties

        public bool ValidateSession
        {
            get
            {
                // This becomes true once m_Grid_Refresh has stored a key list for this ClientID in
                // the current session.
                return this.Page.Session[m_STR_SESSION_KEY_GRID + this.ClientID] != null;
            }
        }

        /// <summary>
        /// Fallback sort field used by CheckColumn when the requested field is not one of the
        /// grid's columns.
        /// </summary>
        public string DefaultSortColumn { get; set; }

        #endregion

        /// <summary>
        /// Panel that the client-side HideGrid function hides when the grid has no data. Leaving it
        /// null turns that behaviour off.
        /// </summary>
        public Panel GridPanel { get; set; }
    }
}
