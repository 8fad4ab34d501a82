/*
 * Builds a panel with a title row and a row holding a filter text box and a Search button, all
 * created in the constructor. The title defaults to a resource text and can be changed through
 * TitleText. No Click handler is attached here: host pages subscribe through SearchButton and read
 * the typed value through TreeFilter. Before rendering, pressing Enter in the panel or the text
 * box is made to click the Search button in the browser.
 */
using System;
using System.Web.UI;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.Resources;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyBase
{
    #region Class

    /// <summary>
    /// Class represents hierarchy search panel
    /// </summary>
    public class HierarchySearchPanel : ScriptedMessageControl
    {
        #region Fields

        protected System.Web.UI.WebControls.Panel m_searchPanel;
        protected System.Web.UI.WebControls.TextBox m_treeFilter;
        /// <summary>
        /// Kept as a field so TitleText can read and write the title after construction. It is
        /// assigned in PrepareSearchPanel.
        /// </summary>
        private System.Web.UI.WebControls.TableCell m_titleCell;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the label style.
        /// </summary>
        /// <value>
        /// The name of the label style.
        /// </value>
        private string LabelStyle { get; set; }

        /// <summary>
        /// Gets or sets the name of the button style.
        /// </summary>
        /// <value>
        /// The name of the button style.
        /// </value>
        private string ButtonStyle { get; set; }

        /// <summary>
        /// Gets or sets the name of the text box style.
        /// </summary>
        /// <value>
        /// The name of the text box style.
        /// </value>
        private string TextBoxStyle { get; set; }
        /// <summary>
        /// Gets the search button.
        /// </summary>
        /// <value>
        /// The search button.
        /// </value>
        public System.Web.UI.WebControls.Button SearchButton { get; private set; }

        /// <summary>
        /// Gets the search panel.
        /// </summary>
        /// <value>
        /// The search panel.
        /// </value>
        public System.Web.UI.WebControls.Panel SearchPanel
        {
            get { return m_searchPanel; }
        }

        /// <summary>
        /// Gets the tree filter.
        /// </summary>
        public System.Web.UI.WebControls.TextBox TreeFilter
        {
            get { return m_treeFilter; }
        }

        /// <summary>
        /// Gets or sets the title text.
        /// </summary>
        /// <value>
        /// The title text.
        /// </value>
        public string TitleText
        {
            get { return m_titleCell.Text; }
            set { m_titleCell.Text = value; }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="HierarchySearchPanel"/> class.
        /// </summary>
        public HierarchySearchPanel()
        {
            SearchButton = new System.Web.UI.WebControls.Button();
            m_treeFilter = new System.Web.UI.WebControls.TextBox();
            m_searchPanel = new System.Web.UI.WebControls.Panel();

            // Must be set before PrepareSearchPanel, which reads them when assigning CssClass.
            LabelStyle = "CSS_Label";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";

            PrepareSearchPanel();
        }
        #endregion

        /// <summary>
        /// Prepares the search panel.
        /// </summary>
        private void PrepareSearchPanel()
        {
            // Search
            System.Web.UI.WebControls.Table searchTable =
                new System.Web.UI.WebControls.Table();
            // Set the with to 100% and CSS class to the panel
            searchTable.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            searchTable.Style[System.Web.UI.HtmlTextWriterStyle.TextAlign] = "left";
            searchTable.CellSpacing = 0;
            searchTable.CellPadding = 0;

            // Panel one row title
            System.Web.UI.WebControls.TableRow trTitle =
                new System.Web.UI.WebControls.TableRow();
            m_titleCell = new System.Web.UI.WebControls.TableCell();
            m_titleCell.Text = PolishResources.SearchById;
            m_titleCell.CssClass = LabelStyle;
            // Spans the two cells of the row below: the text box and the Search button.
            m_titleCell.ColumnSpan = 2;
            trTitle.Cells.Add(m_titleCell);
            searchTable.Rows.Add(trTitle);

            // Panel one row search
            System.Web.UI.WebControls.TableRow trSearch =
                new System.Web.UI.WebControls.TableRow();
            System.Web.UI.WebControls.TableCell tdTitleTextBox =
                new System.Web.UI.WebControls.TableCell();
            tdTitleTextBox.CssClass = LabelStyle;
            tdTitleTextBox.Width = new System.Web.UI.WebControls.Unit(85, System.Web.UI.WebControls.UnitType.Percentage);
            m_treeFilter.CssClass = TextBoxStyle;
            m_treeFilter.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            // Renders as the browser's maxlength attribute, limiting the typed filter to 50
            // characters.
            m_treeFilter.MaxLength = 50;
            tdTitleTextBox.Controls.Add(m_treeFilter);

            System.Web.UI.WebControls.TableCell tdSearch =
                new System.Web.UI.WebControls.TableCell();
            tdSearch.CssClass = LabelStyle;
            SearchButton.Text = PolishResources.Search;
            SearchButton.CssClass = ButtonStyle;
            SearchButton.Style[System.Web.UI.HtmlTextWriterStyle.MarginTop] = "0";
            // This button has no Click handler here; host pages attach one through the
            // SearchButton property.
            tdSearch.Controls.Add(SearchButton);

            trSearch.Cells.Add(tdTitleTextBox);
            trSearch.Cells.Add(tdSearch);

            searchTable.Rows.Add(trSearch);

            m_searchPanel.ID = "m_searchPanel";
            m_searchPanel.Visible = true;
            m_searchPanel.Controls.Add(searchTable);
            Controls.Add(m_searchPanel);
        }

        /// <summary>
        /// On Enter, key code 13 from either event.which or event.keyCode, the script clicks the
        /// Search button by its client ID and returns false to cancel the browser's default form
        /// submission. Any other key returns true.
        /// </summary>
        private void SetTreeSearchButton()
        {
            // Add the javascript to submit when the user is typing into the text box
            string onKeyDownJavaScript = "javascript:if((event.which && \r\n                     event.which == 13) || (event.keyCode && event.keyCode == 13))\r\n                     {" +
                                       SearchButton.ClientID + ".click();return false;}else return true;";
            // The same script is attached to both the panel and the filter text box.
            m_searchPanel.Attributes.Add("onkeydown", onKeyDownJavaScript);
            m_treeFilter.Attributes.Add("onkeydown", onKeyDownJavaScript);
        }
        protected override void OnPreRender(EventArgs e)
        {
            // Called at PreRender so SearchButton.ClientID reflects the button's final place in
            // the page. It runs before the base PreRender.
            SetTreeSearchButton();
            base.OnPreRender(e);
        }
    }

    #endregion
}
