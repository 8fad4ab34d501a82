using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Grid that loads data pages through the Refresh handler.
    /// </summary>
    public interface IGrid : IClientSelect, IGridMethod
    {
        /// <summary>
        /// Fetches the Grid data on load. If no data found then it will return a status 'noitems'.
        /// </summary>
        bool Autoload { get; set; }

        /// <summary>
        /// Whether data is fetched when the grid first appears.
        /// </summary>
        bool GetDataOnStart { get; set; }

        /// <summary>
        /// Opacity of blocker
        /// </summary>
        double BlockOpacity { get; set; }

        /// <summary>
        /// Grid buttons. Buttons can be used as a tool bar (showToggleBtn).
        /// </summary>
        List<IGridButton> Buttons { get; }

        /// <summary>
        /// Grid columns information, including columns sorting.
        /// </summary>
        List<IGridColumn> Columns { get; }

        /// <summary>
        /// Change style rows to disable rows status (default: false).
        /// </summary>
        bool DisableRows { get; set; }

        /// <summary>
        /// Get the data key field in the row tag for use in select function.
        /// </summary>
        string DataKeyField { get; set; }

        /// <summary>
        /// This message would displays to user when grid found problem while fetching data.
        /// </summary>
        string ErrorMsg { get; set; }

        /// <summary>
        /// Hide grid when do submit for new data. Default: false.
        /// </summary>
        bool HideOnSubmit { get; set; }

        /// <summary>
        /// Min hidden column number, the grid will force to keep at least one column visible.
        /// </summary>
        int MinColToggle { get; set; }

        /// <summary>
        /// Min height of grid, use null for auto height.
        /// </summary>
        int MinHeight { get; set; }

        /// <summary>
        /// Min width of grid.
        /// </summary>
        int MinWidth { get; set; }

        /// <summary>
        /// Height of grid.
        /// </summary>
        Unit Height { get; set; }

        /// <summary>
        /// Width of grid.
        /// </summary>
        Unit Width { get; set; }

        /// <summary>
        /// If enable, grid become multi select grid, you can hold ctrl key to select multi row.
        /// </summary>
        bool Multiselect { get; set; }

        /// <summary>
        /// Set multiselect to true to support ctrl+click to toggle single cell multiselect instead of the entire row.
        /// </summary>
        bool ComplexMultiselect { get; set; }

        /// <summary>
        /// Displays when no records found based on parameters or simply no data in datasource.
        /// </summary>
        string NoRecordMsg { get; set; }

        /// <summary>
        /// A template of number format,{from} represent start record,{to} represent end record and {total} represent the total record. The position of {from},{to},{total} can appear anywhere and instance will be replace by real value.
        /// </summary>
        string PageMsg { get; set; }

        /// <summary>
        /// If true all cells will wrap their contents into a single line and grid horizontal size will be extended to encounter the full size of the content.
        /// </summary>
        bool NoWrap { get; set; }

        /// <summary>
        /// This function is fired when sort direction is changed.
        /// </summary>
        string OnChangeSort { get; set; }

        /// <summary>
        /// This function is fired when on new page, on new search ,any event that will launch an ajax call it will trigger this function.
        /// </summary>
        string OnSubmit { get; set; }

        /// <summary>
        /// This function is fired when the server data return successfully. This function is called before filling all data.
        /// </summary>
        string OnSuccess { get; set; }

        /// <summary>
        /// This function is fired when no data found during the refresh on ajax call.
        /// </summary>
        string OnDataEmpty { get; set; }

        /// <summary>
        /// This function is fired if the datasource calling method encountered a token that is not JSON.
        /// </summary>
        string OnRefreshException { get; set; }

        /// <summary>
        /// This function is fired when the grid column hide or show by user.
        /// </summary>
        string OnToggleCol { get; set; }

        /// <summary>
        /// This function is fired when the grid row selection is changing.
        /// </summary>
        string OnClientSelectChange { get; set; }

        /// <summary>
        /// Client function called when a row is double clicked.
        /// </summary>
        string OnClientDoubleClick { get; set; }

        /// <summary>
        /// Pager statistic will display from left to right, the position of {from},{to},{total} can appear anywhere and instance will be replace by real value.
        /// </summary>
        string PageStat { get; set; }

        /// <summary>
        /// Pager text shown when all records fit on one page.
        /// </summary>
        string OnePageStat { get; set; }

        /// <summary>
        /// Displayws when fetching page.
        /// </summary>
        string ProcessingPage { get; set; }

        /// <summary>
        /// Displays when getting data.
        /// </summary>
        string Procmsg { get; set; }

        /// <summary>
        /// Grid record per page options. 
        /// </summary>
        string RecordPerPageOptions { get; set; }

        /// <summary>
        /// Property refresh - datasource method to override when grid is making an ajax call. Refresh proccess before OnSubmit.
        /// </summary>
        GridRefreshHandler<DataTable> Refresh { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether resizable. If true, a row to grid body is appended, dragging that row can change grid size.
        /// </summary>
        /// <value><c>true</c> if resizable; otherwise, <c>false</c>.</value>
        bool Resizable { get; set; }

        /// <summary>
        /// You may pass a search form or any search html container to grid, so you can easily get parameters from search form.
        /// </summary>
        Control SearchPanel { get; set; }

        /// <summary>
        /// Keys of the selected rows, taken from DataKeyField.
        /// </summary>
        Collection<string> SelectedValues { get; }

        /// <summary>
        /// Show hide colums toggler.
        /// </summary>
        bool ShowToggleBtn { get; set; }

        /// <summary>
        /// Striped grid rows.
        /// </summary>
        bool Striped { get; set; }

        /// <summary>
        /// Show columns hide buttons at bottom. The direction of buttons position may deprend on pagerPosition.
        /// </summary>
        bool TableToggleBtn { get; set; }

        /// <summary>
        /// Grid title.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Total records.
        /// </summary>
        int Total { get; set; }

        /// <summary>
        /// Pager: Layouts will appear right in the grid footer. E.g. you can disable count stat and put a custom message there.
        /// </summary>
        bool UsePager { get; set; }

        /// <summary>
        /// Display a page navigation at grid footer.
        /// </summary>
        bool UsePaging { get; set; }

        /// <summary>
        /// Client function called when a row is clicked.
        /// </summary>
        string ClientClik { get; set; }

        /// <summary>
        /// Client id of the element that holds the grid.
        /// </summary>
        string ParentID { get; set; }

        bool AutoHeight { get; set; }

        /// <summary>
        /// Client id of the button that starts a search in the search panel.
        /// </summary>
        string SearchButtonClientID { get; set; }

        /// <summary>
        /// When set, a change in the search panel posts back on its own.
        /// </summary>
        bool SearchPanelAutoPostBack { get; set; }

        /// <summary>
        /// Gets or sets the JavaScriptAfterRefresh.
        /// </summary>
        string JavaScriptAfterRefresh { get; set; }

        /// <summary>
        /// Path of the control loaded to edit a cell, of the kind set by EditControType.
        /// </summary>
        string EditControlPath { get; set; }

        eControlType EditControType { get; set; }

        /// <summary>
        /// Called on the server when a cell is chosen.
        /// </summary>
        GridCellSelectHandler CellSelected { get; set; }

        /// <summary>
        /// Called so the page can set up the loaded edit control.
        /// </summary>
        GridEditControlInit EditControlInit { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [select one row].
        /// </summary>
        /// <value><c>true</c> if [select one row]; otherwise, <c>false</c>.</value>
        bool SelectOneRow { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [remember selected values].
        /// </summary>
        /// <value><c>true</c> if [remember selected values]; otherwise, <c>false</c>.</value>
        bool RememberSelectedValues { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [load grid on request].
        /// </summary>
        /// <value><c>true</c> if [load grid on request]; otherwise, <c>false</c>.</value>
        bool LoadGridOnRequest { get; set; }
    }
}
