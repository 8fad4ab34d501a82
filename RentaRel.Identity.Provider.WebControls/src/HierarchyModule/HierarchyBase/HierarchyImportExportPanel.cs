/*
 * Builds two look-alike panels, one for personal hierarchies and one for unit hierarchies. Each
 * panel has a title row, a file-path text box, and Import and Export buttons. The whole layout and
 * its Click handlers are created in the constructor, so they exist before postback events are
 * raised. Each handler passes its own panel's text box text to the import-export service resolved
 * through ObjectBuilder. It then reports the service's out message as an error, or a fixed
 * resource text as an info message, through the hosting BasePage. Before rendering, onkeydown
 * scripts are attached to both panels. Public properties expose the panels and buttons to host
 * pages.
 */
using System;
using System.Web.UI;
using Hierarchy.ServiceLayer;
using RentaRel.Framework;
using RentaRel.Framework.Web;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.Resources;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyBase
{
    #region Class

    /// <summary>
    /// Class represents hierarchy import export panel
    /// </summary>
    public class HierarchyImportExportPanel : ScriptedMessageControl
    {
        #region Fields

        protected System.Web.UI.WebControls.Panel m_personalImportExportPanel;
        protected System.Web.UI.WebControls.TextBox m_personalHierarchyImportFilePath;
        /// <summary>
        /// Readonly because it is assigned only in the constructor; host pages reach it through
        /// PersonalExportButton.
        /// </summary>
        private readonly System.Web.UI.WebControls.Button m_personalHierarchyExport;
        protected System.Web.UI.WebControls.Panel m_unitImportExportPanel;
        protected System.Web.UI.WebControls.TextBox m_unitHierarchyImportFilePath;
        private readonly System.Web.UI.WebControls.Button m_unitHierarchyExport;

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
        /// Gets the Import export Personal hierarchy button.
        /// </summary>
        /// <value>
        /// Import export Personal hierarchy button.
        /// </value>
        public System.Web.UI.WebControls.Button PersonalImportButton { get; private set; }

        /// <summary>
        /// Gets the Import export personal hierarchypanel.
        /// </summary>
        /// <value>
        /// Import export personal hierarchy panel.
        /// </value>
        public System.Web.UI.WebControls.Panel PersonalImportExportPanel
        {
            get { return m_personalImportExportPanel; }
        }

        public System.Web.UI.WebControls.Button PersonalExportButton
        {
            get { return m_personalHierarchyExport; }
        }

        /// <summary>
        /// Gets the Import export unit hierarchy  button.
        /// </summary>
        /// <value>
        /// Import export unit hierarchy button.
        /// </value>
        public System.Web.UI.WebControls.Button UnitImportButton { get; private set; }

        /// <summary>
        /// Gets the Import export unit hierarchy  panel.
        /// </summary>
        /// <value>
        /// Import export unit hierarchy  panel.
        /// </value>
        public System.Web.UI.WebControls.Panel UnitImportExportPanel
        {
            get { return m_unitImportExportPanel; }
        }

        public System.Web.UI.WebControls.Button UnitExportButton
        {
            get { return m_unitHierarchyExport; }
        }
        /// <summary>
        /// Gets the hierarchy import export service.
        /// </summary>
        /// <value>   The hierarchy import export service. </value>
        public static IImportExportServices ImportExportService
        {
            get { return ObjectBuilder.GetInstance<IImportExportServices>(); }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="HierarchyImportExportPanel"/> class.
        /// </summary>
        public HierarchyImportExportPanel()
        {
            PersonalImportButton = new System.Web.UI.WebControls.Button();
            m_personalHierarchyExport = new System.Web.UI.WebControls.Button();
            m_personalImportExportPanel = new System.Web.UI.WebControls.Panel();
            m_personalHierarchyImportFilePath = new System.Web.UI.WebControls.TextBox();
            m_unitImportExportPanel = new System.Web.UI.WebControls.Panel();
            m_unitHierarchyImportFilePath = new System.Web.UI.WebControls.TextBox();

            UnitImportButton = new System.Web.UI.WebControls.Button();
            m_unitHierarchyExport = new System.Web.UI.WebControls.Button();

            // These must be set before PrepareImportExportPanel runs, because it reads them when
            // assigning CssClass. If they were set after the call, the classes would be null.
            LabelStyle = "CSS_Label";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";

            // Runs in the constructor, so the controls and their Click handlers exist in the tree
            // before event handling on postback.
            PrepareImportExportPanel();
        }
        #endregion

        /// <summary>
        /// Prepares the import export panel.
        /// </summary>
        private void PrepareImportExportPanel()
        {
            // Import/Export
            System.Web.UI.WebControls.Table personalImporExporttTable =
                new System.Web.UI.WebControls.Table();

            // Set the with to 100% and CSS class to the panel
            personalImporExporttTable.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            personalImporExporttTable.Style[System.Web.UI.HtmlTextWriterStyle.TextAlign] = "left";
            personalImporExporttTable.CellSpacing = 0;
            personalImporExporttTable.CellPadding = 0;

            // Panel one row title
            System.Web.UI.WebControls.TableRow trTitle =
                new System.Web.UI.WebControls.TableRow();
            System.Web.UI.WebControls.TableCell tdTitle =
                new System.Web.UI.WebControls.TableCell();
            tdTitle.Text = PolishResources.ProvideImportFilePathForPersonalHierarchies;
            tdTitle.CssClass = LabelStyle;
            // Spans the three cells of the row below: the text box, Import and Export.
            tdTitle.ColumnSpan = 3;
            trTitle.Cells.Add(tdTitle);
            personalImporExporttTable.Rows.Add(trTitle);

            // Panel one row search
            System.Web.UI.WebControls.TableRow trSearch =
                new System.Web.UI.WebControls.TableRow();
            System.Web.UI.WebControls.TableCell tdTitleTextBox =
                new System.Web.UI.WebControls.TableCell();
            tdTitleTextBox.CssClass = LabelStyle;
            // The text box cell takes 85%, leaving the remaining width to the two button cells.
            tdTitleTextBox.Width = new System.Web.UI.WebControls.Unit(85, System.Web.UI.WebControls.UnitType.Percentage);
            m_personalHierarchyImportFilePath.CssClass = TextBoxStyle;
            m_personalHierarchyImportFilePath.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            // Renders as the browser's maxlength attribute, so a path typed in the page is at most
            // 50 characters.
            m_personalHierarchyImportFilePath.MaxLength = 50;
            tdTitleTextBox.Controls.Add(m_personalHierarchyImportFilePath);

            System.Web.UI.WebControls.TableCell tdSearch =
                new System.Web.UI.WebControls.TableCell();
            tdSearch.CssClass = LabelStyle;
            PersonalImportButton.Text = PolishResources.Import;
            PersonalImportButton.CssClass = ButtonStyle;
            PersonalImportButton.Style[System.Web.UI.HtmlTextWriterStyle.MarginTop] = "0";
            // Wired at build time in the constructor, so the handler is attached on every request.
            PersonalImportButton.Click += m_personalHierarchyImport_Click;
            tdSearch.Controls.Add(PersonalImportButton);

            System.Web.UI.WebControls.TableCell tdPersonalHierarchyExport =
                new System.Web.UI.WebControls.TableCell();
            tdPersonalHierarchyExport.CssClass = LabelStyle;
            m_personalHierarchyExport.Text = PolishResources.Export;
            m_personalHierarchyExport.CssClass = ButtonStyle;
            m_personalHierarchyExport.Style[System.Web.UI.HtmlTextWriterStyle.MarginTop] = "0";
            m_personalHierarchyExport.Click += m_personalHierarchyExport_Click;
            tdPersonalHierarchyExport.Controls.Add(m_personalHierarchyExport);

            trSearch.Cells.Add(tdTitleTextBox);
            trSearch.Cells.Add(tdSearch);
            trSearch.Cells.Add(tdPersonalHierarchyExport);
            personalImporExporttTable.Rows.Add(trSearch);

            // A fixed ID keeps the panel's client ID predictable within its naming container.
            m_personalImportExportPanel.ID = "m_personalImportExportPanel";
            m_personalImportExportPanel.Visible = true;
            m_personalImportExportPanel.Controls.Add(personalImporExporttTable);
            Controls.Add(m_personalImportExportPanel);

            // The unit table repeats the personal table's layout, with its own text box and
            // buttons.
            System.Web.UI.WebControls.Table unitImportExportTable =
                new System.Web.UI.WebControls.Table();

            // Set the width to 100% and CSS class to the panel
            unitImportExportTable.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            unitImportExportTable.Style[System.Web.UI.HtmlTextWriterStyle.TextAlign] = "left";
            unitImportExportTable.CellSpacing = 0;
            unitImportExportTable.CellPadding = 0;

            // Panel one row title
            trTitle =
                new System.Web.UI.WebControls.TableRow();
            tdTitle =
                new System.Web.UI.WebControls.TableCell();
            tdTitle.Text = PolishResources.ProvideImportFilePathForUnitHierarchies;
            tdTitle.CssClass = LabelStyle;
            tdTitle.ColumnSpan = 3;
            trTitle.Cells.Add(tdTitle);
            unitImportExportTable.Rows.Add(trTitle);

            // Panel one row search
            trSearch =
                new System.Web.UI.WebControls.TableRow();
            tdTitleTextBox =
                new System.Web.UI.WebControls.TableCell();
            tdTitleTextBox.CssClass = LabelStyle;
            tdTitleTextBox.Width = new System.Web.UI.WebControls.Unit(85, System.Web.UI.WebControls.UnitType.Percentage);
            m_unitHierarchyImportFilePath.CssClass = TextBoxStyle;
            m_unitHierarchyImportFilePath.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            m_unitHierarchyImportFilePath.MaxLength = 50;
            tdTitleTextBox.Controls.Add(m_unitHierarchyImportFilePath);

            tdSearch =
                new System.Web.UI.WebControls.TableCell();
            tdSearch.CssClass = LabelStyle;
            UnitImportButton.Text = PolishResources.Import;
            UnitImportButton.CssClass = ButtonStyle;
            UnitImportButton.Style[System.Web.UI.HtmlTextWriterStyle.MarginTop] = "0";
            UnitImportButton.Click += m_unitHierarchyImport_Click;
            tdSearch.Controls.Add(UnitImportButton);

            System.Web.UI.WebControls.TableCell tdUnitHierarchyExport =
                new System.Web.UI.WebControls.TableCell();
            tdUnitHierarchyExport.CssClass = LabelStyle;
            m_unitHierarchyExport.Text = PolishResources.Export;
            m_unitHierarchyExport.CssClass = ButtonStyle;
            m_unitHierarchyExport.Style[System.Web.UI.HtmlTextWriterStyle.MarginTop] = "0";
            m_unitHierarchyExport.Click += m_unitHierarchyExport_Click;
            tdUnitHierarchyExport.Controls.Add(m_unitHierarchyExport);
            
            trSearch.Cells.Add(tdTitleTextBox);
            trSearch.Cells.Add(tdSearch);
            trSearch.Cells.Add(tdUnitHierarchyExport);
            unitImportExportTable.Rows.Add(trSearch);

            m_unitImportExportPanel.ID = "m_unitImportExportPanel";
            // Both panels start visible; host pages can hide them through UnitImportExportPanel
            // and PersonalImportExportPanel.
            m_unitImportExportPanel.Visible = true;
            m_unitImportExportPanel.Controls.Add(unitImportExportTable);
            Controls.Add(m_unitImportExportPanel);
        }

        /// <summary>
        /// The text box that holds the import path is also used as the export target path.
        /// </summary>
        void m_unitHierarchyExport_Click(object sender, EventArgs e)
        {
            string result = string.Empty;
            // The empty initial value is overwritten by the service's out message. On failure that
            // message is shown as an error and the return skips the success message.
            if (!ImportExportService.ExportUnits(m_unitHierarchyImportFilePath.Text, out result))
            {
                ((BasePage)Page).AddErrorMessage(result);
                return;
            }
            ((BasePage)Page).AddInfoMessage(PolishResources.UnitHierarchyExportSuccessful);
        }

        void m_personalHierarchyExport_Click(object sender, EventArgs e)
        {
            string result = string.Empty;
            // Same flow as the unit export, using the personal text box and the personal-hierarchy
            // service call.
            if (!ImportExportService.ExportPersonalHierarchies(m_personalHierarchyImportFilePath.Text, out result))
            {
                ((BasePage)Page).AddErrorMessage(result);
                return;
            }
            ((BasePage)Page).AddInfoMessage(PolishResources.PersonHierarchyExportSuccessful);
        }
        void m_unitHierarchyImport_Click(object sender, EventArgs e)
        {
            string result = string.Empty;
            // On success the service's out message is not shown; only the fixed resource text is
            // added as info.
            if (!ImportExportService.ImportUnits(m_unitHierarchyImportFilePath.Text, out result))
            {
                ((BasePage)Page).AddErrorMessage(result);
                return;
            }
            ((BasePage)Page).AddInfoMessage(PolishResources.UnitHierarchyImportSuccessful);
        }

        void m_personalHierarchyImport_Click(object sender, EventArgs e)
        {
            string result = string.Empty;
            // Same flow as the unit import, using the personal text box and the personal-hierarchy
            // service call.
            if (!ImportExportService.ImportPersonalHierarchies(m_personalHierarchyImportFilePath.Text,out result))
            {
                ((BasePage)Page).AddErrorMessage(result);
                return;
            }
            ((BasePage)Page).AddInfoMessage(PolishResources.PersonHierarchyImportSuccessful);
        }
        
        /// <summary>
        /// Builds inline scripts that react to Enter, key code 13, read from either event.which or
        /// event.keyCode. On Enter the script calls click on the element named by the text box's
        /// ClientID and returns false to cancel the default action. Every other key returns true
        /// and is handled normally.
        /// </summary>
        private void SetTreeSearchButton()
        {
            // Add the javascript to submit when the user is typing into the text box
            string onKeyDownPersonalJavaScript = "javascript:if((event.which && \r\n                     event.which == 13) || (event.keyCode && event.keyCode == 13))\r\n                     {" +
                                       m_personalHierarchyImportFilePath.ClientID + ".click();return false;}else return true;";

            string onKeyDownUnitJavaScript = "javascript:if((event.which && \r\n                     event.which == 13) || (event.keyCode && event.keyCode == 13))\r\n                     {" +
                                       m_unitHierarchyImportFilePath.ClientID + ".click();return false;}else return true;";

            m_personalImportExportPanel.Attributes.Add("onkeydown", onKeyDownPersonalJavaScript);
            m_unitImportExportPanel.Attributes.Add("onkeydown", onKeyDownUnitJavaScript);

            m_personalImportExportPanel.Attributes.Add("onkeydown", onKeyDownPersonalJavaScript);
            m_unitImportExportPanel.Attributes.Add("onkeydown", onKeyDownUnitJavaScript);
        }
        protected override void OnPreRender(EventArgs e)
        {
            // Called at PreRender, when the control sits in its final place in the page tree and
            // ClientID has its rendered value. It runs before the base PreRender.
            SetTreeSearchButton();
            base.OnPreRender(e);
        }
    }

    #endregion
}
