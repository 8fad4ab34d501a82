/*
 * Builds and drives a form for creating or editing one hierarchy unit: identifiers, name, type,
 * description and address fields, Published/Active status labels, and buttons to save, publish,
 * activate, deactivate, show merged units, view history or go back. On the first request
 * InitControl copies the Editable and ID navigation parameters into ViewState and loads the unit
 * through the unit service. OnInit fills the type list, CreateChildControls lays out the tables,
 * and OnPreRender sets button visibility, enabled state and client bindings once the click
 * handlers have run. EditedUnitID and IsEnabled live in ViewState, but EditedUnit is a plain
 * property, so on a postback it is set only by the save or publish handlers. Service calls are
 * wrapped in scoped DomainEvents registrations whose callbacks post messages and switch buttons,
 * while save and publish also queue a message on a DomainEvent and raise it.
 */
namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.Unit
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using RentaRel.Framework;
    using RentaRel.Framework.Web.WebControls;
    using RentaRel.Identity.Provider.WebControls.Attribute.AttributeConfiguration;
    using RentaRel.Identity.Provider.WebControls.Common;
    using RentaRel.Identity.Provider.WebControls.HierarchyModule.Resources;
    using RentaRel.Identity.Provider.WebControls.Utility;
    using RentaRel.Framework.Web.Core.WebControls;
    using RentaRel.Framework.Web.Core.Navigation;

    /// <summary>
    /// A user control based on ScriptedMessageControl, whose AddMessage, MoveNext, MovePrev and
    /// InitControl members this class uses for messages and page navigation.
    /// </summary>
    public class UnitEdit : ScriptedMessageControl
    {
        #region Fields
        /// <summary>
        /// The tab control and its basic-data tab are created only when an attribute control is
        /// loaded; otherwise the data table is the root of the layout.
        /// </summary>
        private RentaRel.Framework.Web.WebControls.TabControl m_tabControl;
        private TabControlItem m_unitData;

        private System.Web.UI.WebControls.TextBox m_city;
        private TextBoxControl m_description;
        private System.Web.UI.WebControls.TextBox m_name;
        private System.Web.UI.WebControls.TextBox m_street;
        private System.Web.UI.WebControls.TextBox m_street_no;
        private ZipCodeTextBoxControl m_ZIPCode;

        private System.Web.UI.WebControls.TextBox m_ident;
        private System.Web.UI.WebControls.TextBox m_identSecond;
        /// <summary>
        /// The type dropdown sits inside m_readOnly, so view-only mode is applied by setting
        /// IsReadOnly on that wrapper rather than by disabling the dropdown.
        /// </summary>
        DropDownListControl m_unitType;
        private Label m_published;
        private Label m_active;

        private Button m_back;
        private Button m_hisotry;
        private Button m_save;
        private Button m_showMergedUnits;
        private Button m_activate;
        private Button m_deactivate;
        private Button m_publish;

        /// <summary>
        /// The confirmation dialog is attached to the publish button's client element in
        /// SetConfirmBinding.
        /// </summary>
        private DialogBoxControl m_confirm;

        private TooltipControl tooltp;

        private ReadOnlyControl m_readOnly;

        // Attribute control
        private IAttributeControl m_attributeControl;

        private Image helpImg;

        /// <summary>
        /// These callbacks are built once in the constructor and handed to DomainEvents
        /// registrations around service calls; they post messages or switch the publish, activate
        /// and deactivate buttons.
        /// </summary>
        private Action PublishSuccess;
        private Action DeactiveSuccess;
        private Action ActiveSuccess;
        private Action SaveSuccess;
        private Action Error;
        private Action ErrorEmpyCity;
        private Action ErrorIdentExist;
        private Action ErrorTypeNotSelected;
        private Action ErrorEmptyIdent;
        private Action ErrorWrongZipCode;
        private Action ErrorEmptyName;
        private Action ErrorDescriptionMax;

        #endregion

        #region Properties

        /// <summary>
        /// Not kept in ViewState: it is null for a new unit and on any postback until a handler
        /// assigns it, and SetButtonVisibility branches on that.
        /// </summary>
        public Hierarchy.ServiceLayer.UnitDT EditedUnit { get; set; }

        /// <summary>
        /// Stored in ViewState under "UNIT_ID" so it survives postbacks; when nothing is stored it
        /// returns -1, which IsNewUnit treats as a new unit.
        /// </summary>
        public int EditedUnitID
        {
            get
            {
                if (null != this.ViewState["UNIT_ID"])
                    return (int)ViewState["UNIT_ID"];
                else
                    return -1;
            }

            set
            {
                ViewState["UNIT_ID"] = value;
            }
        }

        /// <summary>
        /// A missing ViewState entry means visible. Saving stores the inverse of the validation
        /// result, so after a valid save the Save button stays hidden on later postbacks.
        /// </summary>
        private bool SaveButtonIsVisible
        {
            get
            {
                return (ViewState["SaveButtonVisible"] == null || (bool)ViewState["SaveButtonVisible"]);
            }
            set
            {
                ViewState["SaveButtonVisible"] = value;
            }
        }

        /// <summary>
        /// Resolved from ObjectBuilder on every access instead of being cached in a field.
        /// </summary>
        private static Hierarchy.ServiceLayer.IUnitServices UnitService
        {
            get { return RentaRel.Framework.ObjectBuilder.GetInstance<Hierarchy.ServiceLayer.IUnitServices>(); }
        }

        /// <summary>
        /// Parsed from the stored value's string form. A missing or unparsable entry yields false,
        /// so the form is read-only unless navigation passes Editable=true.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                if (ViewState["IS_ENABLED"] != null)
                {
                    bool enabled;
                    bool.TryParse(ViewState["IS_ENABLED"].ToString(), out enabled);
                    return enabled;
                }

                return false;
            }
            set { ViewState["IS_ENABLED"] = value; }
        }

        /// <summary>
        /// Any ID of zero or below counts as new, including the -1 default returned when ViewState
        /// holds nothing.
        /// </summary>
        public bool IsNewUnit
        {
            get { return this.EditedUnitID <= 0; }
        }

        public string LabelStyle { get; set; }
        public string TextBoxStyle { get; set; }
        public string ButtonStyle { get; set; }
        public string CheckBoxStyle { get; set; }
        #endregion

        #region Initialization of objects
		
        /// <summary>
        /// Child controls are created here rather than in CreateChildControls so the fields already
        /// exist when the constructor's callbacks, InitControl and FillControls use them.
        /// </summary>
        public UnitEdit()
        {
            this.m_name = new System.Web.UI.WebControls.TextBox();
            this.m_description = new TextBoxControl();
            this.m_city = new System.Web.UI.WebControls.TextBox();
            this.m_street = new System.Web.UI.WebControls.TextBox();
            this.m_street_no = new System.Web.UI.WebControls.TextBox();
            this.m_ZIPCode = new ZipCodeTextBoxControl();

            this.m_ident = new System.Web.UI.WebControls.TextBox();
            this.m_identSecond = new System.Web.UI.WebControls.TextBox();
            this.m_unitType = new DropDownListControl();

            this.m_save = new System.Web.UI.WebControls.Button();
            this.m_back = new System.Web.UI.WebControls.Button();
            this.m_hisotry = new System.Web.UI.WebControls.Button();
            this.m_showMergedUnits = new System.Web.UI.WebControls.Button();
            this.m_activate = new System.Web.UI.WebControls.Button();
            this.m_deactivate = new System.Web.UI.WebControls.Button();
            this.m_publish = new System.Web.UI.WebControls.Button();
            this.m_published = new System.Web.UI.WebControls.Label();
            this.m_active = new System.Web.UI.WebControls.Label();

            this.m_readOnly = new ReadOnlyControl();

            this.m_confirm = new DialogBoxControl() { UsePostBack = true };

            this.Error = () => AddMessage(PolishResources.ErrorOccured, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.ERROR);
            // After a save, if none of the three state buttons is showing, Publish is offered
            // before the success message is added.
            this.SaveSuccess = () =>
            {
                if (!m_publish.Visible && !m_activate.Visible && !m_deactivate.Visible)
                {
                    m_publish.Visible = true;
                }
                AddMessage(PolishResources.SaveCompleted, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.SUCCESS);
            };
            this.ErrorEmpyCity = () => AddMessage(PolishResources.EmptyField + "'" + PolishResources.City + "'.", RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.ERROR);
            this.ErrorIdentExist = () => AddMessage(PolishResources.ValueExist, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.ERROR);
            this.ErrorTypeNotSelected = () => AddMessage(PolishResources.EmptyField + "'" + PolishResources.Type + "'.", RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.ERROR);
            this.ErrorEmptyIdent = () => AddMessage(PolishResources.EmptyField + "'" + PolishResources.Identifier + "'.", RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.ERROR);
            this.ErrorWrongZipCode = () => AddMessage(PolishResources.WrongZipCode + ".", RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.ERROR);
            // Marks the labels as published but inactive and swaps Publish for Activate. It adds
            // no message because the publish handler queues its own.
            this.PublishSuccess = () =>
            {
                SetBooleanLabels(true, false);
                m_publish.Visible = false;

                m_activate.Visible = true;
            };
            // Sets the labels to published/inactive and swaps Deactivate for Activate.
            this.DeactiveSuccess = () =>
            {
                SetBooleanLabels(true, false);

                m_deactivate.Visible = false;
                m_activate.Visible = true;

                AddMessage(PolishResources.DeactivateUnitSuccess, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.SUCCESS);
            };
            // Sets both labels to Yes and swaps Activate for Deactivate.
            this.ActiveSuccess = () =>
            {
                SetBooleanLabels(true, true);

                m_deactivate.Visible = true;
                m_activate.Visible = false;

                AddMessage(PolishResources.ActivateUnitSuccess, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.SUCCESS);
            };
            this.ErrorEmptyName = () => AddMessage(PolishResources.EmptyField + "'" + PolishResources.UnitName + "'.", RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.ERROR);
            // The resource text is lowercased with the current culture before the closing quote is
            // appended.
            this.ErrorDescriptionMax = () => AddMessage(PolishResources.DescriptionMax.ToLower(CultureInfo.CurrentCulture) + "'.", RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.ERROR);
            // CreateChildControls reads these class names when it builds the layout, so they must
            // be set before the child controls are created.
            LabelStyle = "CSS_Label";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";
            CheckBoxStyle = "CSS_CheckBox";
            // Both labels start at No until FillControls or a status callback changes them.
            this.SetBooleanLabels(false, false);
        }

        /// <summary>
        /// Two layouts come out of this method: with an attribute control, an outer table holds a
        /// tab control (basic data tab and attributes tab) above the button row; without one, the
        /// data table alone is added, with the buttons as its last row.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The loader may return null; every later branch that touches the tab control or
            // attributes checks for this.
            this.m_attributeControl = AttributeControlLoader.LoadAttributeControl();

            if (null != this.m_attributeControl)
            {
                // The attribute control's own Save button is hidden because attributes are saved
                // through SaveAttributes when the unit's Save button is clicked.
                this.m_attributeControl.IsSaveButtonVisible = false;
                m_tabControl = new RentaRel.Framework.Web.WebControls.TabControl();
                m_tabControl.ID = "m_tabControl";

                m_unitData = new TabControlItem();
            }

            // This outer table is added to the control only when an attribute control exists.
            Table table = new Table();
            table.Width = Unit.Percentage(100);
            table.Style[HtmlTextWriterStyle.TextAlign] = "left";
            table.Width = Unit.Percentage(100);
            table.CellSpacing = 2;
            table.CellPadding = 2;

            TableRow tr = new TableRow();
            TableCell td2 = new TableCell();

            td2.Width = Unit.Percentage(100);

            if (null != this.m_attributeControl)
            {
                td2.Controls.Add(this.m_tabControl);
                tr.Cells.Add(td2);
                table.Rows.Add(tr);
            }

            // This table holds all field rows. It becomes the content of the basic-data tab, or
            // the root when there are no attributes.
            Table tableData = new Table();
            tableData.Width = Unit.Percentage(100);
            tableData.Style[HtmlTextWriterStyle.TextAlign] = "left";
            tableData.Width = Unit.Percentage(100);
            tableData.CellSpacing = 0;
            tableData.CellPadding = 4;

            if (null != this.m_attributeControl)
            {
                m_unitData.Title = PolishResources.UnitBasicData;
                m_unitData.Controls.Add(tableData);
            }

            tr = new TableRow();

            TableCell tc = new TableCell();

            // Each field row uses four columns of 15, 35, 15 and 35 percent: a label and an input,
            // twice.
            tc.Width = Unit.Percentage(15);
            // CSS_TextReq and the asterisk mark the required fields: identifier, name, type and
            // city.
            tc.CssClass = "CSS_TextReq";
            System.Web.UI.WebControls.Label label = new System.Web.UI.WebControls.Label();
            label.Text = PolishResources.Identifier + " *:";
            tc.Controls.Add(label);

            tr.Cells.Add(tc);

            tc = new TableCell();

            tc.Width = Unit.Percentage(35);
            tc.CssClass = this.LabelStyle;
            this.m_ident.CssClass = this.TextBoxStyle;
            this.m_ident.Width = Unit.Percentage(100);
            // MaxLength only limits input in the browser; server-side checks go through
            // GetValidationStatus.
            this.m_ident.MaxLength = 24;
            tc.Controls.Add(this.m_ident);

            tr.Cells.Add(tc);

            tc = new TableCell();
            tc.Width = Unit.Percentage(15);
            tc.CssClass = this.LabelStyle;
            label = new System.Web.UI.WebControls.Label();
            label.Text = PolishResources.SecondIdentifier + ":";
            tc.Controls.Add(label);

            tr.Cells.Add(tc);

            tc = new TableCell();
            tc.Width = Unit.Percentage(35);
            tc.CssClass = this.LabelStyle;
            m_identSecond.CssClass = this.TextBoxStyle;
            m_identSecond.Width = Unit.Percentage(100);
            m_identSecond.MaxLength = 24;
            tc.Controls.Add(this.m_identSecond);

            tr.Cells.Add(tc);

            tableData.Rows.Add(tr);

            tr = new TableRow();
            tc = new TableCell();
            tc.Width = Unit.Percentage(15);
            tc.CssClass = "CSS_TextReq";
            label = new System.Web.UI.WebControls.Label();
            label.Text = PolishResources.UnitName + " *:";
            tc.Controls.Add(label);

            tr.Cells.Add(tc);

            tc = new TableCell();

            tc.Width = Unit.Percentage(35);
            tc.CssClass = this.LabelStyle;
            this.m_name.CssClass = this.TextBoxStyle;
            this.m_name.Width = Unit.Percentage(100);
            this.m_name.MaxLength = 99;
            tc.Controls.Add(this.m_name);

            tr.Cells.Add(tc);

            tc = new TableCell();
            tc.Width = Unit.Percentage(15);
            tc.CssClass = "CSS_TextReq";
            label = new System.Web.UI.WebControls.Label();
            label.Text = PolishResources.Type + " *:";
            tc.Controls.Add(label);

            // The tooltip is tied to this image by client ID in SetHelpTarget during prerender.
            helpImg = new Image();
            helpImg.ImageUrl = "~/Images/icon_help.png";
            helpImg.ID = "helpImage";
            tooltp = new TooltipControl();
            tooltp.Title = PolishResources.Tooltip;
            tooltp.Text = PolishResources.TooltipDisplayedUnits;
            tc.Controls.Add(tooltp);
            tc.VerticalAlign = VerticalAlign.Middle;
            tc.Controls.Add(helpImg);

            tr.Cells.Add(tc);

            tc = new TableCell();
            tc.Width = Unit.Percentage(35);
            tc.CssClass = LabelStyle;
            m_unitType.Width = Unit.Percentage(100);
            m_unitType.MaxOptionHeight = 150; //Unit height

            // Wrapping the dropdown lets SetEnableControls switch it to read-only with one flag.
            this.m_readOnly.Controls.Add(this.m_unitType);
            tc.Controls.Add(this.m_readOnly);

            tr.Cells.Add(tc);
            tableData.Rows.Add(tr);

            tr = new TableRow();
            tc = new TableCell();
            tc.VerticalAlign = VerticalAlign.Top;
            tc.Width = Unit.Percentage(15);
            tc.CssClass = this.LabelStyle;
            label = new System.Web.UI.WebControls.Label();
            label.Text = PolishResources.Description + ":";
            tc.Controls.Add(label);

            tr.Cells.Add(tc);

            tc = new TableCell();
            // The description cell spans the remaining three columns, so 35 + 15 + 35 = 85
            // percent.
            tc.Width = Unit.Percentage(85);
            tc.ColumnSpan = 3;
            tc.CssClass = this.LabelStyle;
            this.m_description.CssClass = this.TextBoxStyle;
            this.m_description.Width = Unit.Percentage(100);
            this.m_description.Height = 100;
            this.m_description.MaxLength = 255;
            this.m_description.TextMode = TextBoxMode.MultiLine;
            this.m_description.Wrap = true;
            tc.Controls.Add(this.m_description);

            tr.Cells.Add(tc);

            tableData.Rows.Add(tr);

            tr = new TableRow();
            tc = new TableCell();
            tc.Width = Unit.Percentage(15);
            tc.CssClass = LabelStyle;
            label = new System.Web.UI.WebControls.Label();
            label.Text = PolishResources.Street + ":";
            tc.Controls.Add(label);

            tr.Cells.Add(tc);

            tc = new TableCell();
            tc.Width = Unit.Percentage(35);
            tc.CssClass = this.LabelStyle;
            this.m_street.CssClass = this.TextBoxStyle;
            this.m_street.Width = Unit.Percentage(100);
            this.m_street.MaxLength = 49;
            tc.Controls.Add(this.m_street);

            tr.Cells.Add(tc);

            tableData.Rows.Add(tr);

            // The building-number cells are appended to the same row as the street, so street and
            // number share one line.
            tc = new TableCell();
            tc.Width = Unit.Percentage(15);
            tc.CssClass = LabelStyle;
            label = new System.Web.UI.WebControls.Label();
            label.Text = PolishResources.BuildingNumber + ":";
            tc.Controls.Add(label);

            tr.Cells.Add(tc);

            tc = new TableCell();
            tc.Width = Unit.Percentage(35);
            tc.CssClass = this.LabelStyle;
            this.m_street_no.CssClass = this.TextBoxStyle;
            this.m_street_no.Width = Unit.Percentage(100);
            this.m_street_no.MaxLength = 7;
            tc.Controls.Add(this.m_street_no);

            tr.Cells.Add(tc);

            tableData.Rows.Add(tr);

            tr = new TableRow();
            tc = new TableCell();
            tc.Width = Unit.Percentage(15);
            tc.CssClass = "CSS_TextReq";
            label = new System.Web.UI.WebControls.Label();
            label.Text = PolishResources.City + " *:";
            tc.Controls.Add(label);

            tr.Cells.Add(tc);

            tc = new TableCell();
            tc.Width = Unit.Percentage(35);
            tc.CssClass = LabelStyle;

            this.m_city.Width = Unit.Percentage(100);
            this.m_city.MaxLength = 49;
            tc.Controls.Add(this.m_city);

            tr.Cells.Add(tc);

            tc = new TableCell();
            tc.Width = Unit.Percentage(15);
            tc.CssClass = LabelStyle;
            label = new System.Web.UI.WebControls.Label();
            label.Text = PolishResources.ZipCode + ":";
            tc.Controls.Add(label);

            tr.Cells.Add(tc);

            tc = new TableCell();
            tc.Width = Unit.Percentage(35);
            tc.CssClass = LabelStyle;
            this.m_ZIPCode.CssClass = this.TextBoxStyle;
            this.m_ZIPCode.Width = Unit.Percentage(100);
            tc.Controls.Add(this.m_ZIPCode);
            
            tr.Cells.Add(tc);

            tableData.Rows.Add(tr);

            //Published
            tr = new TableRow();
            tc = new TableCell();
            // A span of 4 makes the status line run the full width of the four-column grid.
            tc.ColumnSpan = 4;
            label = new System.Web.UI.WebControls.Label();
            label.CssClass = "CSS_BlueText"; 
            label.Text = PolishResources.Published + ":";
            tc.Controls.Add(label);
            tc.Controls.Add(m_published);
            tr.Cells.Add(tc);

            tableData.Rows.Add(tr);

            //Active
            tr = new TableRow();
            tc = new TableCell();
            tc.ColumnSpan = 4;
            label = new System.Web.UI.WebControls.Label();
            label.Text = PolishResources.Active + ":";
            label.CssClass = "CSS_BlueText";
            tc.Controls.Add(label);
            tc.Controls.Add(m_active);
            tr.Cells.Add(tc);

            tableData.Rows.Add(tr);

            //BUTTONS
            tr = new TableRow();
            tc = new TableCell();

            tc.Width = Unit.Percentage(100);
            tc.ColumnSpan = 4;
            tc.Style[HtmlTextWriterStyle.TextAlign] = "right";
            
            // Publish is followed by its confirmation dialog in the same cell, whose text asks the
            // user to confirm publishing.
            m_publish.Text = PolishResources.Publish;
            m_publish.Click += new System.EventHandler(this.m_publish_Click);
            m_publish.CssClass = ButtonStyle;

            m_confirm.ID = "m_confirm";
            m_confirm.Visible = true;
            m_confirm.OKText = PolishResources.Yes;
            m_confirm.CancelText = PolishResources.Cancel;
            m_confirm.Title = PolishResources.Confirm;
            m_confirm.Text = PolishResources.PublishUnitConfirm;
            m_confirm.Type = RentaRel.Framework.Web.Core.WebControls.eDialogType.Question;
            m_confirm.BoxHeight = 120;
            m_confirm.Draggable = false;
            m_confirm.Resizable = false;
            
            tc.Controls.Add(m_publish);
            tc.Controls.Add(m_confirm);

            // Show merged units sends the user to the list of units merged into this one.
            m_showMergedUnits.Text = PolishResources.ShowMergedUnits;
            m_showMergedUnits.Click += new System.EventHandler(this.m_showMegedUnits_Click);
            m_showMergedUnits.CssClass = "CSS_Button";
            tc.Controls.Add(m_showMergedUnits);

            m_activate.Text = PolishResources.Activate;
            m_activate.Click += new System.EventHandler(this.m_activate_Click);
            m_activate.CssClass = ButtonStyle;
            tc.Controls.Add(m_activate);

            m_deactivate.Text = PolishResources.Deactivate;
            m_deactivate.Click += new System.EventHandler(this.m_deactivate_Click);
            m_deactivate.CssClass = ButtonStyle;
            tc.Controls.Add(m_deactivate);

            tr.Cells.Add(tc);
            //next row
            tableData.Rows.Add(tr);

            // The second button row holds Back, History and Save.
            tr = new TableRow();
            td2 = new TableCell();

            td2.Width = Unit.Percentage(100);
            td2.ColumnSpan = 4;
            td2.Style[HtmlTextWriterStyle.TextAlign] = "right";

            m_back.Text = PolishResources.Back;
            m_back.Click += new System.EventHandler(this.m_back_Click);
            m_back.CssClass = ButtonStyle;

            td2.Controls.Add(m_back);

            m_hisotry.Text = PolishResources.History;
            m_hisotry.Click += new System.EventHandler(this.m_hisotry_Click);
            m_hisotry.CssClass = ButtonStyle;

            td2.Controls.Add(m_hisotry);

            m_save.Text = PolishResources.Save;
            m_save.Click += new System.EventHandler(this.m_save_Click);
            m_save.CssClass = ButtonStyle;

            td2.Controls.Add(m_save);

            tr.Cells.Add(td2);

            // With attributes, this row goes into the outer table below the tab control, so these
            // buttons stay visible whichever tab is open.
            if (null != this.m_attributeControl)
                table.Rows.Add(tr);
            else
                tableData.Rows.Add(tr);

            if (null != this.m_attributeControl)
            {
                // The basic-data tab is added first, so it comes before the attributes tab.
                this.m_tabControl.Controls.Add(this.m_unitData);

                // The attribute control is scoped to the Unit domain type here; its ObjectId is
                // assigned later, in OnLoad and SaveAttributes.
                m_attributeControl.ObjectType = AttributeControlConfig.GetGuid(typeof(Hierarchy.DomainModel.Unit));
                // An attribute control that is not a web Control gets no tab but is still used for
                // validation and saving.
                var attributeControlAsControl = this.m_attributeControl as System.Web.UI.Control;
                
                if (null != attributeControlAsControl)
                {
                    var tabControlItem = new TabControlItem();
                    tabControlItem.Title = PolishResources.Attributes;
                    tabControlItem.Controls.Add(attributeControlAsControl);
                    this.m_tabControl.Controls.Add(tabControlItem);
                }

                this.Controls.Add(table);
            }
            else
                this.Controls.Add(tableData);
        }

        /// <summary>
        /// The success and error callbacks are registered only for the duration of the service
        /// call, so a DomainEvents notification raised inside ActivatedUnit reaches this instance
        /// and no other.
        /// </summary>
        private void m_activate_Click(object sender, System.EventArgs e)
        {
            using (Hierarchy.DomainModel.DomainEvents.ActionSuccess.Register(this.ActiveSuccess))
            using (Hierarchy.DomainModel.DomainEvents.Error.Register(this.Error))
            {
                UnitService.ActivatedUnit(EditedUnitID);
            }
        }

        /// <summary>
        /// Passes this unit's ID as MasterId and ShowMerged as the string "True" to the
        /// "ShowMerged" navigation target.
        /// </summary>
        private void m_showMegedUnits_Click(object sender, System.EventArgs e)
        {
            var navigationArg = new RentaRel.Framework.Web.Core.Navigation.QueryArgNavigation();
            navigationArg.Params.Add("MasterId", this.EditedUnitID.ToString());
            navigationArg.Params.Add("ShowMerged", true.ToString());
            navigationArg.Key = "ShowMerged";
            this.MoveNext(navigationArg);
        }

        private void m_deactivate_Click(object sender, System.EventArgs e)
        {
            using (Hierarchy.DomainModel.DomainEvents.ActionSuccess.Register(this.DeactiveSuccess))
            using (Hierarchy.DomainModel.DomainEvents.Error.Register(this.Error))
            {
                UnitService.DeactivatedUnit(EditedUnitID);
            }
        }

        /// <summary>
        /// Publishing reports its outcome in two ways: the scoped DomainEvents callbacks, and a
        /// returned pair whose first item is success and second is the message text, which is
        /// queued on a DomainEvent and raised at the end.
        /// </summary>
        private void m_publish_Click(object sender, System.EventArgs e)
        {
            using (Hierarchy.DomainModel.DomainEvents.ActionSuccess.Register(this.PublishSuccess))
            using (Hierarchy.DomainModel.DomainEvents.Error.Register(this.Error))
            {
                var domainEvent = new DomainModelEvents.DomainEvent();
                var result = UnitService.PublishAndSetMessage(EditedUnitID);
                bool isSuccess = result.Item1;
                if (isSuccess)
                {
                    // Reloading EditedUnit on success lets SetButtonVisibility in prerender see a
                    // published unit and show Activate instead of Publish.
                    UpdatePublicationStatus();
                }

                string message = result.Item2;
                SetMessageEvent(isSuccess, domainEvent, message);
                
                domainEvent.RaiseMessage();
            }
        }

        /// <summary>
        /// Reloads the unit and sets Published to true on the local copy, so SetButtonsForEditView
        /// treats it as published in this request.
        /// </summary>
        private void UpdatePublicationStatus()
        {
            EditedUnit = UnitService.GetUnitById(EditedUnitID);
            EditedUnit.Published = true;
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes unit announcement control.
        /// </summary>
        /// <param name="a_NavigationArg">The navigation argument.</param>
        public override void InitControl(RentaRel.Framework.Web.Core.Navigation.QueryArgNavigation a_NavigationArg)
        {
            base.InitControl(a_NavigationArg);

            // Navigation parameters are read only on the first request; after that ViewState
            // carries the ID and editable flag.
            if (!this.Page.IsPostBack)
            {
                bool isEditable;
                // A missing Editable key leaves IsEnabled at its default of false; "true" in any
                // case gives true, and anything else gives false.
                if (a_NavigationArg.Params.ContainsKey("Editable"))
                    IsEnabled = (bool.TryParse(a_NavigationArg.Params["Editable"], out isEditable) && isEditable);

                int value;
                // A missing or non-numeric ID leaves EditedUnitID at -1, so the form opens for a
                // new unit.
                if (a_NavigationArg.Params.ContainsKey("ID") && Int32.TryParse(a_NavigationArg.Params["ID"], out value))
                {
                    EditedUnitID = value;
                }

                this.UploadEditedApplication();
            }

            // Runs on every call, but on a postback EditedUnit is normally null, so the posted
            // field values are not overwritten.
            FillControls();
        }

        /// <summary>
        /// The type list is set up in OnInit so it is ready before InitControl selects the edited
        /// unit's type.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.FillUnitTypes();
        }

        /// <summary>
        /// Runs on every load so the attribute control works with the current unit ID, which is -1
        /// for a new unit.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (this.m_attributeControl != null)
            {
                this.m_attributeControl.ObjectId = EditedUnitID;
            }
        }

        /// <summary>
        /// These steps run after the click handlers so the visibility rules see any EditedUnit and
        /// ViewState changes made by them. The confirm and help bindings use ClientIDs of controls
        /// already in the tree.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            SetButtonVisibility();
            SetEnableControls();
            SetConfirmBinding();
            SetHelpTarget();
        }

        /// <summary>
        /// When IsEnabled is false every input is disabled and the type dropdown becomes read-only,
        /// so the form can only be viewed.
        /// </summary>
        private void SetEnableControls()
        {
            this.m_name.Enabled = this.IsEnabled;
            this.m_description.Enabled = IsEnabled;
            this.m_city.Enabled = this.IsEnabled;
            this.m_street.Enabled = this.IsEnabled;
            this.m_street_no.Enabled = this.IsEnabled;
            this.m_readOnly.IsReadOnly = !this.IsEnabled;
            this.m_ZIPCode.Enabled = this.IsEnabled;
            this.m_ident.Enabled = this.IsEnabled;
            this.m_identSecond.Enabled = this.IsEnabled;
        }

        /// <summary>
        /// Copies the unit into the inputs only for an existing unit that was loaded in this
        /// request. The type is selected by its Id string, matching the dropdown's Id value field.
        /// </summary>
        private void FillControls()
        {
            if (null != EditedUnit && !this.IsNewUnit)
            {
                this.m_name.Text = TextHtmlEncoder.HtmlEncodeForTextBox(EditedUnit.Name);
                this.m_description.Text = TextHtmlEncoder.HtmlEncodeForTextBox(EditedUnit.Description);
                this.m_ident.Text = TextHtmlEncoder.HtmlEncodeForTextBox(EditedUnit.PrimaryId);
                this.m_identSecond.Text = TextHtmlEncoder.HtmlEncodeForTextBox(EditedUnit.SecondaryId);
                this.m_street.Text = TextHtmlEncoder.HtmlEncodeForTextBox(EditedUnit.Address.Street);
                this.m_street_no.Text = TextHtmlEncoder.HtmlEncodeForTextBox(EditedUnit.Address.StreetNo);
                this.m_ZIPCode.Text = EditedUnit.Address.ZipCode;
                this.m_city.Text = TextHtmlEncoder.HtmlEncodeForTextBox(EditedUnit.Address.City);
                this.m_unitType.SelectedValue = EditedUnit.UnitType.Id.ToString();
                SetBooleanLabels(EditedUnit.Published, EditedUnit.Active);
            }
        }

        /// <summary>
        /// Adds the "-1" placeholder first. CreateNewUnit and UpdateUnit parse the selected value
        /// as a Guid, so validation has to reject the placeholder before any save.
        /// </summary>
        private void FillUnitTypes()
        {
            this.m_unitType.AddOptionDefault("-1", PolishResources.Choose);

            Hierarchy.ServiceLayer.IUnitTypeServices unitTypeServices = RentaRel.Framework.ObjectBuilder.GetInstance<Hierarchy.ServiceLayer.IUnitTypeServices>();

            int totalRows;
            IEnumerable<Hierarchy.ServiceLayer.UnitTypeDT> unitTypes = unitTypeServices.GetUnitTypesByParameters(null, null, true, null, null, "Symbol", true, out totalRows);

            // The service turns the type list into a DataTable, whose Id column supplies the
            // option values and Symbol column the option text.
            this.m_unitType.DataSource = unitTypeServices.GetDataTableUnitTypes(unitTypes);
            this.m_unitType.DataValueField = "Id";
            this.m_unitType.DataTextField = "Symbol";
        }
		
        /// <summary>
        /// Loads the edited unit with the Error callback registered for the call; a new unit has
        /// nothing to load.
        /// </summary>
        private void UploadEditedApplication()
        {
            using (Hierarchy.DomainModel.DomainEvents.Error.Register(Error))
            {
                if (!this.IsNewUnit)
                    this.EditedUnit = UnitService.GetUnitById(this.EditedUnitID);
            }
        }

        #endregion

        #region Controls' events

        /// <summary>
        /// A new unit is passed to validation and saving as a null ID. Example: EditedUnitID = -1
        /// gives null; EditedUnitID = 12 gives 12.
        /// </summary>
        private void m_save_Click(object sender, EventArgs e)
        {
            var domainEvent = new DomainModelEvents.DomainEvent();
            int? idNull = (EditedUnitID > 0 ? (int?)EditedUnitID : null);
            var message = string.Empty;
            bool isValid = GetUnitValidationStatus(idNull, ref message);
            // A valid save stores false here, so prerender hides Save; an invalid one keeps it
            // visible so the user can correct the fields and retry.
            this.SaveButtonIsVisible = !isValid;

            this.SaveChangesAndSetMessage(isValid, domainEvent, message, idNull);

            // The message queued by SetCallback is shown only when RaiseMessage is called here.
            domainEvent.RaiseMessage();
        }

        /// <summary>
        /// When validation failed, only an error message is queued and nothing is saved. Otherwise
        /// the unit is updated or created, and the validation message is reused as the result text.
        /// </summary>
        private void SaveChangesAndSetMessage(bool succeed, DomainModelEvents.DomainEvent actionMessage, string message, int? id)
        {
            if (!succeed)
            {
                actionMessage.SetCallback(() => AddMessage(message, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.ERROR));
                return;
            }
            
            if (!IsNewUnit)
            {
                EditedUnit = UnitService.UpdateUnit(id, m_name.Text, m_description.Text, m_ident.Text, m_identSecond.Text, 
                    m_city.Text, m_street.Text, m_street_no.Text, this.m_ZIPCode.Text, new Guid(m_unitType.SelectedValue));
            }
            else
            {
                EditedUnit = UnitService.CreateNewUnit(m_name.Text, m_description.Text, m_ident.Text, m_identSecond.Text,
                    m_city.Text, m_street.Text, m_street_no.Text, this.m_ZIPCode.Text, new Guid(m_unitType.SelectedValue));
                // Storing the new ID in ViewState makes later postbacks treat the unit as
                // existing, and gives SaveAttributes an ID to save against.
                if (null != EditedUnit)
                    EditedUnitID = EditedUnit.Id;
            }
            
            // A null result from the service is treated as a failed save and produces an error
            // message.
            bool editionSucceed = (null != EditedUnit);
            
            this.SetMessageEvent(editionSucceed, actionMessage, message);
            // Attributes are saved after the unit so a newly created unit's ID is already in
            // EditedUnitID.
            this.SaveAttributes();
        }

        /// <summary>
        /// Only queues an error or success message callback on the event; nothing is shown until
        /// the caller raises it.
        /// </summary>
        private void SetMessageEvent(bool editionSucceed, DomainModelEvents.DomainEvent actionMessage, string message)
        {
            if (!editionSucceed)
            {
                actionMessage.SetCallback(() => AddMessage(message, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.ERROR));
            }
            else
            {
                actionMessage.SetCallback(() => AddMessage(message, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.SUCCESS));
            }
        }

        /// <summary>
        /// The service call runs first and always fills message. Attribute validation is then
        /// evaluated before the service result is checked, so an attribute failure returns false
        /// with the service's message.
        /// </summary>
        private bool GetUnitValidationStatus(int? id, ref string message)
        {
            var result = UnitService.GetValidationStatus(id, m_name.Text,
                m_description.Text, m_ident.Text, m_identSecond.Text, m_city.Text,
                m_street.Text, m_street_no.Text, this.m_ZIPCode.Text, m_unitType.SelectedValue);

            message = result.Item2;

            return (ValidateAttributes() && result.Item1);
        }

        /// <summary>
        /// Returns true when there is no attribute control, so a form without attributes is treated
        /// as saved successfully.
        /// </summary>
        private bool SaveAttributes()
        {
            if (null != this.m_attributeControl)
            {
                this.m_attributeControl.ObjectId = EditedUnitID;
                return this.m_attributeControl.Save();
            }
            return true;
        }

        /// <summary>
        /// With no attribute control, attributes count as valid.
        /// </summary>
        private bool ValidateAttributes()
        {
            return (null == this.m_attributeControl) || this.m_attributeControl.Validation();
        }

        private void m_back_Click(object sender, EventArgs e)
        {
            this.MovePrev(null);
        }

        /// <summary>
        /// The history page gets the object type as the string form of a new Unit instance, plus
        /// this unit's ID, under the "HistoryItemsList" key.
        /// </summary>
        private void m_hisotry_Click(object sender, EventArgs e)
        {
            QueryArgNavigation navigationArg = new QueryArgNavigation();
            navigationArg.Params.Add("ObjectType", new Hierarchy.DomainModel.Unit().ToString());
            navigationArg.Params.Add("Id", EditedUnitID.ToString());
            navigationArg.Key = "HistoryItemsList";

            MoveNext(navigationArg);
        }
        /// <summary>
        /// Bound during prerender because the publish button's ClientID depends on its place in the
        /// control tree.
        /// </summary>
        private void SetConfirmBinding()
        {
            this.m_confirm.ElementID = m_publish.ClientID;
        }

        /// <summary>
        /// Points the tooltip at the help image's client ID, which is known once both controls are
        /// in the tree.
        /// </summary>
        private void SetHelpTarget()
        {
            tooltp.TargetClientID = helpImg.ClientID;
        }

        #endregion
        
        /// <summary>
        /// Save shows only when the form is editable and the last save did not succeed. With no
        /// EditedUnit, Publish is hidden. Activate and Deactivate are hidden only on the first
        /// request, so on postbacks they keep the visibility that the callbacks set and ViewState
        /// carried over.
        /// </summary>
        private void SetButtonVisibility()
        {
            this.m_save.Visible = IsEnabled && SaveButtonIsVisible;
            if (EditedUnit != null)
            {
                SetButtonsForEditView();
            }
            else
            {
                this.m_publish.Visible = false;
                if (!Page.IsPostBack)
                {
                    m_activate.Visible = false;
                    m_deactivate.Visible = false;
                }
            }
        }

        /// <summary>
        /// The local flags hold the negated unit values: published is true when the unit is not
        /// published. Traced cases: an unpublished unit shows only Publish; Published=true with
        /// Active=false shows only Activate; Published=true with Active=true shows only Deactivate.
        /// None of them shows for a new unit or when the form is not editable.
        /// </summary>
        private void SetButtonsForEditView()
        {
            bool published = !EditedUnit.Published;
            bool active = !EditedUnit.Active;
            m_publish.Visible = !IsNewUnit && published && this.IsEnabled;
            m_activate.Visible = !IsNewUnit && !published && active && this.IsEnabled;
            m_deactivate.Visible = !IsNewUnit && !published && !active && this.IsEnabled;

            // A non-zero MasterUnitAfterMerge adds a warning and hides Activate and Publish;
            // Deactivate keeps the visibility set above.
            if (EditedUnit.MasterUnitAfterMerge != 0)
            {
                AddMessage(PolishResources.PublishInvisibleWarning, RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.WARNING);
                m_activate.Visible = false;
                m_publish.Visible = false;
            }
        }

        /// <summary>
        /// Each flag gives Yes/No text and the CSS_YES/CSS_NO class on its label.
        /// </summary>
        private void SetBooleanLabels(bool a_isPublished, bool a_isActive)
        {
            m_published.Text = a_isPublished?PolishResources.Yes : PolishResources.No;
            m_published.CssClass = a_isPublished ? "CSS_YES" : "CSS_NO";
            m_active.Text = a_isActive ? PolishResources.Yes : m_active.Text = PolishResources.No;
            m_active.CssClass = a_isActive ? "CSS_YES" : "CSS_NO";
        }
    }
}
