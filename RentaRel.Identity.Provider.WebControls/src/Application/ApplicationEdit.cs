/*
 * An ASP.NET server control that shows one application record (identifier, name, description,
 * published and active state) and lets the user save, publish, activate or deactivate it. On the
 * first request, InitControl reads the navigation parameters, loads the record through the
 * application services and fills the fields. CreateChildControls builds the table layout, wrapped
 * in tabs when an attribute control can be loaded. Each button handler registers this control's
 * Action delegates on domain events around one service call, and those delegates update the
 * checkboxes, button visibility and messages. Across postbacks only the ID and IsEnabled survive,
 * in ViewState; EditedApplication is a plain property and is null on a postback unless a save sets
 * it.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Identity.Provider.WebControls.Application
{
    [ToolboxData("<{0}:ApplicationEdit runat=server></{0}:ApplicationEdit>")]
    public class ApplicationEdit : RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.ClaimDrivenControl
    {
        #region Constructor

        /// <summary>
        /// Child controls are created here rather than in CreateChildControls, so the fields exist
        /// before any property, navigation or event code touches them.
        /// </summary>
        public ApplicationEdit()
        {
            this.m_id = new System.Web.UI.WebControls.Label();
            this.m_name = new System.Web.UI.WebControls.TextBox();
            this.m_description = new RentaRel.Framework.Web.WebControls.TextBoxControl();

            this.m_save = new System.Web.UI.WebControls.Button();
            this.m_publish = new System.Web.UI.WebControls.Button();
            this.m_activate = new System.Web.UI.WebControls.Button();
            this.m_deactivate = new System.Web.UI.WebControls.Button();
            this.m_back = new System.Web.UI.WebControls.Button();

            this.m_published = new System.Web.UI.WebControls.CheckBox();
            this.m_active = new System.Web.UI.WebControls.CheckBox();

            this.m_confirm = new RentaRel.Framework.Web.WebControls.DialogBoxControl();
            this.m_confirm.UsePostBack = true;

            // Default CSS class names. They are read only inside CreateChildControls, so a page
            // that sets other values must do so before the child controls are built.
            this.LabelStyle = "CSS_Label";
            this.TextStyle = "CSS_Text";
            this.ButtonStyle = "CSS_Button";
            this.TextBoxStyle = "CSS_TextBox";
            this.CheckBoxStyle = "CSS_CheckBox";
            
            // Runs when ActionSuccess fires during m_deactivate_Click: it shows the application as
            // inactive and swaps the Deactivate button for Activate, matching the rules in
            // SetButtonVisibility.
            this.DeactiveSuccess = delegate()
            {
                this.m_active.Checked = false;
                this.m_deactivate.Visible = false;
                this.m_activate.Visible = true;
                this.AddMessage(RentaRel.Identity.Provider.WebControls.Application.Resources.PolishResources.DeactivationCompleted,
                    RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.TYPE_MESSAGE_SUCCESSFUL);
            };

            // Mirror of DeactiveSuccess, called from m_activate_Click: it marks the record active
            // and leaves only the Deactivate button showing.
            this.ActiveSuccess = delegate()
            {
                this.m_active.Checked = true;
                this.m_deactivate.Visible = true;
                this.m_activate.Visible = false;
                this.AddMessage(RentaRel.Identity.Provider.WebControls.Application.Resources.PolishResources.ActivationCompleted,
                    RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.TYPE_MESSAGE_SUCCESSFUL);
            };

            // Shared failure handler, attached to PublishingError by the state buttons and the
            // load step, and to Error by the save button.
            this.Error = delegate()
            {
                this.AddMessage(RentaRel.Identity.Provider.WebControls.Application.Resources.PolishResources.ErrorOccured,
                    RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.TYPE_MESSAGE_ERROR);
            };

            this.RenameErrorNameExist = delegate()
            {
                this.AddMessage(RentaRel.Identity.Provider.WebControls.Application.Resources.PolishResources.AplicationNameExists,
                RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.TYPE_MESSAGE_ERROR);
            };

            this.RenameErrorEmptyName = delegate()
            {
                this.AddMessage(RentaRel.Identity.Provider.WebControls.Application.Resources.PolishResources.AplicationNameEmpty,
                RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.TYPE_MESSAGE_ERROR);
            };

            // A freshly published application is not yet active, so Publish is hidden and Activate
            // is offered next, the same state SetButtonVisibility produces for Published=true,
            // Active=false.
            this.PublishSuccess = delegate()
            {
                this.m_published.Checked = true;
                this.m_publish.Visible = false;
                this.m_activate.Visible = true;
                this.AddMessage(RentaRel.Identity.Provider.WebControls.Application.Resources.PolishResources.PublishCompleted,
                    RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.TYPE_MESSAGE_SUCCESSFUL);
            };

            // After a save, Publish is shown only when all three state buttons are hidden. That is
            // the case for a record that was new on the first request, since SetButtonVisibility
            // hid them all. For example, saving a new application with ID -1 leaves it with a real
            // ID and now offers Publish without reloading the page.
            this.Success = delegate()
            {
                if ((!this.m_publish.Visible && !this.m_activate.Visible && !this.m_deactivate.Visible))
                {
                    this.m_publish.Visible = true;
                }
                this.AddMessage(RentaRel.Identity.Provider.WebControls.Application.Resources.PolishResources.SaveCompleted,
                    RentaRel.Framework.Web.WebControls.VALIDATOR_TYPE.TYPE_MESSAGE_SUCCESSFUL);
            };

        }
        #region Container'a spakowane

        /// <summary>
        /// Resolves the service from ObjectBuilder each time it is read; nothing is cached here.
        /// </summary>
        private static global::Application.ServiceLayer.IApplicationServices AppService
        {
            get { return Framework.ObjectBuilder.GetInstance<global::Application.ServiceLayer.IApplicationServices>(); }
        }
        #endregion


        #endregion

        #region Properties

        public string ButtonStyle { get; set; }

        public string CheckBoxStyle { get; set; }

        public global::Application.ServiceLayer.ApplicationDT EditedApplication { get; set; }

        /// <summary>
        /// Stored in ViewState so the edited record's ID survives postbacks. The getter returns -1
        /// when nothing is stored. int.TryParse writes 0 into id when parsing fails, so an
        /// unparsable value reads as 0, which IsNewApplication also treats as new.
        /// </summary>
        public int EditedApplicationID
        {
            get
            {
                if (this.ViewState["APPLICATION_ID"] != null)
                {

                    int id = -1;
                    int.TryParse(ViewState["APPLICATION_ID"].ToString(), out id);
                    return id;
                }
                return -1;

            }
            set
            {
                ViewState["APPLICATION_ID"] = value;
            }
        }

        /// <summary>
        /// Kept in ViewState with a default of false, so a missing value or one bool.TryParse
        /// cannot read leaves the name and description read-only and the Save button hidden.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                if (ViewState["IS_ENABLED"] != null)
                {
                    bool editable;
                    bool.TryParse(ViewState["IS_ENABLED"].ToString(), out editable);
                    return editable;
                }
                return false;
            }
            set
            {
                ViewState["IS_ENABLED"] = value;
            }
        }

        /// <summary>
        /// Any ID of zero or below, including the -1 default and the 0 from a failed parse, means a
        /// record that has not been created yet.
        /// </summary>
        public bool IsNewApplication { get { return this.EditedApplicationID <= 0; } }

        public string LabelStyle { get; set; }

        public string TextStyle { get; set; }

        public string TextBoxStyle { get; set; }

        #endregion

        #region Controles

        private RentaRel.Framework.Web.WebControls.TabControl m_tabControl;
        private RentaRel.Framework.Web.WebControls.TabControlItem m_appData;
        private RentaRel.Identity.Provider.WebControls.Attribute.AttributeConfiguration.IAttributeControl m_attributeControl;

        #endregion

        #region Control variables

        private Button m_activate;
        private CheckBox m_active;
        private Button m_back;
        private Button m_deactivate;
        private RentaRel.Framework.Web.WebControls.TextBoxControl m_description;
        private Label m_id;
        private TextBox m_name;
        private Button m_publish;
        private CheckBox m_published;
        private Button m_save;
        private RentaRel.Framework.Web.WebControls.DialogBoxControl m_confirm;
        private Label m_PublishedLabel;
        private Label m_ActiveLabel;

        #endregion

        #region Actions for publisher

        private Action ActiveSuccess;
        private Action DeactiveSuccess;
        private Action PublishSuccess;
        private Action Success;
        private Action Error;
        private Action RenameErrorNameExist;
        private Action RenameErrorEmptyName;

        #endregion

        #region child controls

        /// <summary>
        /// Builds the form. With an attribute control, the basic-data table goes into the first
        /// tab, the attribute control into a second tab, and the Back/Save row into the outer
        /// MainTable below the tabs. Without one, everything, including that row, sits in a single
        /// table added to this control.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            this.m_PublishedLabel = new Label();
            this.m_ActiveLabel = new Label();

            // A null result switches the whole layout to the single-table variant; every later
            // branch on m_attributeControl depends on this value.
            this.m_attributeControl = Attribute.AttributeConfiguration.AttributeControlLoader.LoadAttributeControl();
            if (this.m_attributeControl != null)
            {
                // The attribute control's own save button is hidden because attributes are saved
                // by SaveAttributes from this control's Save click, after the application row
                // exists.
                this.m_attributeControl.IsSaveButtonVisible = false;
                this.m_tabControl = new RentaRel.Framework.Web.WebControls.TabControl();
                this.m_tabControl.ID = "m_tabControl";
                this.m_appData = new RentaRel.Framework.Web.WebControls.TabControlItem();
            }

            Table MainTable = new Table();
            MainTable.Width = new Unit(100, UnitType.Percentage);
            MainTable.Style[HtmlTextWriterStyle.TextAlign] = "left";
            MainTable.Width = new Unit(100, UnitType.Percentage);
            MainTable.CellSpacing = 2;
            MainTable.CellPadding = 2;

            TableRow mainRow = new TableRow();
            TableCell TabTableCell = new TableCell();
            TabTableCell.Width = new Unit(100, UnitType.Percentage);
            if (this.m_attributeControl != null)
            {
                TabTableCell.Controls.Add(this.m_tabControl);
                mainRow.Cells.Add(TabTableCell);
                MainTable.Rows.Add(mainRow);
            }


            Table Table = new Table();
            Table.Width = new Unit(100, UnitType.Percentage);
            Table.Style[HtmlTextWriterStyle.TextAlign] = "left";
            Table.Width = new Unit(100, UnitType.Percentage);
            Table.CellSpacing = 0;
            Table.CellPadding = 4;

            if (this.m_attributeControl != null)
            {
                this.m_appData.Title = Resources.PolishResources.ApplicationBasicData;
                this.m_appData.Controls.Add(Table);
            }

            TableRow tableRow = new TableRow();
            TableCell tableCell = new TableCell();
            tableCell.Width = new Unit(30, UnitType.Percentage);
            Label label = new Label();
            label.Text = Resources.PolishResources.Identifier + ":";
            tableCell.CssClass = LabelStyle;
            tableCell.Controls.Add(label);
            tableRow.Cells.Add(tableCell);
            tableCell = new TableCell();
            tableCell.Width = new Unit(70, UnitType.Percentage);
            tableCell.CssClass = TextStyle;
            tableCell.Controls.Add(this.m_id);
            tableRow.Cells.Add(tableCell);
            Table.Rows.Add(tableRow);

            tableRow = new TableRow();
            tableCell = new TableCell();
            tableCell.Width = new Unit(30, UnitType.Percentage);
            label = new Label();
            label.Text = Resources.PolishResources.Name + " *:";
            tableCell.CssClass = "CSS_TextReq";
            tableCell.Controls.Add(label);
            tableRow.Cells.Add(tableCell);
            tableCell = new TableCell();
            tableCell.Width = new Unit(70, UnitType.Percentage);
            // Enabled is applied here and again in SetEnableProperty during PreRender. IsEnabled
            // can be set by InitControl after these controls are built, so the PreRender pass is
            // the one that decides.
            this.m_name.Enabled = this.IsEnabled;
            this.m_name.Width = new Unit(100, UnitType.Percentage);
            // The name box accepts at most 30 characters on the client; uniqueness and emptiness
            // are checked by IsValidName when saving.
            this.m_name.MaxLength = 30;
            this.m_name.Style[HtmlTextWriterStyle.Position] = "relative";
            tableCell.CssClass = TextStyle;
            tableCell.Controls.Add(this.m_name);
            tableRow.Cells.Add(tableCell);
            Table.Rows.Add(tableRow);

            // Description
            tableRow = new TableRow();
            tableCell = new TableCell();
            tableCell.VerticalAlign = VerticalAlign.Top;
            tableCell.Width = new Unit(30, UnitType.Percentage);
            label = new Label();
            label.Text = Resources.PolishResources.Description + ":";
            tableCell.CssClass = LabelStyle;
            tableCell.Controls.Add(label);
            tableRow.Cells.Add(tableCell);
            tableCell = new TableCell();
            tableCell.Width = new Unit(70, UnitType.Percentage);
            this.m_description.Height = new Unit(100, UnitType.Pixel);
            this.m_description.CssClass = TextBoxStyle;
            this.m_description.Enabled = this.IsEnabled;
            this.m_description.Width = new Unit(100, UnitType.Percentage);
            this.m_description.MaxLength = 512;
            this.m_description.TextMode = TextBoxMode.MultiLine;
            this.m_description.Wrap = true;
            tableCell.CssClass = TextStyle;
            tableCell.Controls.Add(this.m_description);
            tableRow.Cells.Add(tableCell);
            Table.Rows.Add(tableRow);

            // Row holding the "Published:" caption and m_PublishedLabel, whose text and CSS class
            // are set by RefreshInfoLabels.
            tableRow = new TableRow();
            tableCell = new TableCell();
            tableCell = new TableCell();
            tableRow.Cells.Add(tableCell);
            Table.Rows.Add(tableRow);

            label = new Label();
            label.CssClass = "CSS_BlueText";
            label.Text = Resources.PolishResources.Published + ": ";
            tableCell.Controls.Add(label);
            tableCell.Controls.Add(this.m_PublishedLabel);
            tableRow.Cells.Add(tableCell);

            // Row holding the "Active:" caption and m_ActiveLabel, filled by RefreshInfoLabels in
            // the same way.
            tableRow = new TableRow();
            tableCell = new TableCell();
            tableCell = new TableCell();
            tableRow.Cells.Add(tableCell);
            Table.Rows.Add(tableRow);

            label = new Label();
            label.CssClass = "CSS_BlueText";
            label.Text = Resources.PolishResources.Active + ": ";
            tableCell.Controls.Add(label);
            tableCell.Controls.Add(this.m_ActiveLabel);
            tableRow.Cells.Add(tableCell);

            // ---------------------- BUTTONS -------------------
            tableRow = new TableRow();
            tableCell = new TableCell();
            tableCell.Width = new Unit(100, UnitType.Percentage);
            tableCell.ColumnSpan = 2;
            tableCell.Style[HtmlTextWriterStyle.TextAlign] = "right";
            // Publish is paired with the m_confirm dialog added to the same cell. The dialog is
            // attached to the button's client ID later, in SetConfirmBinding.
            this.m_publish.Text = Resources.PolishResources.Publish;
            this.m_publish.Click += new EventHandler(m_publish_Click);
            this.m_publish.CssClass = ButtonStyle;
            this.m_confirm.ID = "m_confirm";
            this.m_confirm.OKText = Resources.PolishResources.Yes;
            this.m_confirm.CancelText = Resources.PolishResources.Cancel;
            this.m_confirm.Title = Resources.PolishResources.Confirm;
            this.m_confirm.Text = Resources.PolishResources.ApplicationPublishConfirm;
            this.m_confirm.Type = RentaRel.Framework.Web.Core.WebControls.eDialogType.DialogCommand;
            this.m_confirm.BoxHeight = 120;
            this.m_confirm.Draggable = false;
            this.m_confirm.Resizable = false;
            tableCell.Controls.Add(this.m_publish);
            tableCell.Controls.Add(this.m_confirm);

            this.m_activate.Text = Resources.PolishResources.Activate;
            this.m_activate.Click += new EventHandler(m_activate_Click);
            this.m_activate.CssClass = ButtonStyle;
            tableCell.Controls.Add(this.m_activate);

            this.m_deactivate.Text = Resources.PolishResources.Deactivate;
            this.m_deactivate.Click += new EventHandler(m_deactivate_Click);
            this.m_deactivate.CssClass = ButtonStyle;
            tableCell.Controls.Add(this.m_deactivate);
            tableRow.Cells.Add(tableCell);
            Table.Rows.Add(tableRow);

            tableRow = new TableRow();
            tableCell = new TableCell();
            tableCell.Width = new Unit(100, UnitType.Percentage);
            tableCell.ColumnSpan = 2;
            tableCell.Style[HtmlTextWriterStyle.TextAlign] = "right";
            this.m_back.Text = Resources.PolishResources.Back;
            this.m_back.Click += new EventHandler(m_back_Click);
            this.m_back.CssClass = ButtonStyle;
            tableCell.Controls.Add(this.m_back);
            this.m_save.Text = Resources.PolishResources.Save;
            this.m_save.Click += new EventHandler(m_save_Click);
            this.m_save.CssClass = ButtonStyle;
            tableCell.Controls.Add(this.m_save);

            tableRow.Cells.Add(tableCell);
            // The Back/Save row goes below the tabs when they exist, so it stays visible whichever
            // tab is selected; otherwise it is the last row of the single table.
            if (this.m_attributeControl != null)
            {
                MainTable.Rows.Add(tableRow);
            }
            else
            {
                Table.Rows.Add(tableRow);

            }

            if (this.m_attributeControl != null)
            {
                this.m_tabControl.Controls.Add(this.m_appData);
                // The attribute control is told which kind of object it edits through the GUID
                // AttributeControlConfig returns for the domain Application type; the object's ID
                // is supplied separately in OnLoad and SaveAttributes.
                this.m_attributeControl.ObjectType = Attribute.AttributeConfiguration.AttributeControlConfig.GetGuid(typeof(Vip.DomainModel.Application.Application));
                Control attributeControl = this.m_attributeControl as Control;
                if (attributeControl != null)
                {
                    RentaRel.Framework.Web.WebControls.TabControlItem item = new RentaRel.Framework.Web.WebControls.TabControlItem();
                    item.Title = Resources.PolishResources.Attributes;
                    item.Controls.Add(attributeControl);
                    this.m_tabControl.Controls.Add(item);
                }

                this.Controls.Add(MainTable);
            }
            else
            {
                // Adding at index Controls.Count appends the table after any controls the base
                // class already created.
                this.Controls.AddAt(this.Controls.Count, Table);
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Runs the setup only on the first request; postbacks rely on the ID and IsEnabled kept in
        /// ViewState. A missing or unparsable "ApplicationEditable" gives false, and a missing "ID"
        /// gives 0 because TryParse overwrites the -1, so the form opens as a new, read-only
        /// record.
        /// </summary>
        public override void InitControl(Framework.Web.Core.Navigation.QueryArgNavigation a_NavigationArg)
        {
            base.InitControl(a_NavigationArg);

            if (this.Page.IsPostBack)
                return;

            bool editable;
            bool.TryParse(a_NavigationArg.Params["ApplicationEditable"], out editable);

            IsEnabled = editable;

            int ID = -1;
            int.TryParse(a_NavigationArg.Params["ID"], out ID);

            // The ID must be stored before UploadEditedApplication, which reads it to decide
            // whether to load anything, and loading must happen before FillControls, which copies
            // the loaded record into the fields.
            EditedApplicationID = ID;

            UploadEditedApplication();

            FillControls();

        }

        /// <summary>
        /// PreRender runs after the click handlers, so the enable state and the confirm binding
        /// reflect the final state of this request. SetButtonVisibility acts only on the first
        /// request and leaves postback visibility to the event delegates.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.SetButtonVisibility();

            this.SetEnableProperty();

            this.SetConfirmBinding();

            // The Back button's client ID is final at this stage. It is handed to the claim
            // modifier with an app-restriction claim expression, which then decides the button's
            // Visible property.
            ClaimDrivenModifier.AddControlToModify(this.m_back.ClientID, "Visible",
                new ClaimsConfiguration.Expression.ClaimsDrivenModifierExpression("VIP_APP_LCL_EDT", ClaimsConfiguration.Expression.ExpressionType.ClaimAppRestriction));

        }

        /// <summary>
        /// Keeps the attribute control pointed at the record held in ViewState. For a new record
        /// this is still -1 until a save stores the real ID.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (this.m_attributeControl != null)
            {
                this.m_attributeControl.ObjectId = this.EditedApplicationID;
            
            }
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// ObjectId is set again right before saving because m_save_Click may just have created the
        /// application and changed EditedApplicationID. With no attribute control there is nothing
        /// to save, so the method reports true.
        /// </summary>
        private bool SaveAttributes()
        {
            if (this.m_attributeControl != null)
            {
                this.m_attributeControl.ObjectId = this.EditedApplicationID;
                return this.m_attributeControl.Save();
            }
            return true;
        }

        /// <summary>
        /// With no attribute control there is nothing to validate; otherwise the attribute
        /// control's own validation decides.
        /// </summary>
        private bool ValidateAttributes()
        {
            return this.m_attributeControl == null || m_attributeControl.Validation();
        }

        /// <summary>
        /// Attaches the confirmation dialog to the Publish button's rendered client ID, which is
        /// only reliable once the control tree is complete.
        /// </summary>
        private void SetConfirmBinding()
        {
            this.m_confirm.ElementID = this.m_publish.ClientID;
        }

        /// <summary>
        /// Fields are filled only for an existing record that loaded. Otherwise the identifier
        /// label shows the "None" resource text and the inputs stay empty.
        /// </summary>
        private void FillControls()
        {
            if (this.EditedApplication != null && !this.IsNewApplication)
            {
                this.m_id.Text = this.EditedApplication.Id.ToString();
                this.m_name.Text = this.EditedApplication.Name;
                this.m_description.Text = this.EditedApplication.Description;
                this.m_active.Checked = this.EditedApplication.Active;
                m_published.Checked = this.EditedApplication.Published;                
                this.RefreshInfoLabels();
            }
            else
            {
                this.m_id.Text = RentaRel.Identity.Provider.WebControls.Application.Resources.PolishResources.None;
            }
        }

        #endregion

        #region CONTROL EVENTS

        /// <summary>
        /// ActiveSuccess is registered on ActionSuccess and Error on PublishingError around the
        /// ActivateApplication call; both registrations are disposed as soon as the call returns.
        /// On this postback EditedApplication is null, so RefreshInfoLabels then reads the record
        /// fresh from the service and shows the new state.
        /// </summary>
        private void m_activate_Click(object sender, EventArgs e)
        {
            using (Vip.DomainModel.Events.DomainEvents.ActionSuccess.Register(this.ActiveSuccess))
            {
                using (Vip.DomainModel.Events.DomainEvents.PublishingError.Register(this.Error))
                {
                    RentaRel.Framework.ObjectBuilder.GetInstance<global::Application.ServiceLayer.IApplicationServices>().ActivateApplication(this.EditedApplicationID);
                }
            }
            RefreshInfoLabels();
        }

        /// <summary>
        /// Navigates back with an empty argument set; nothing on this form is saved.
        /// </summary>
        private void m_back_Click(object sender, EventArgs e)
        {
            MovePrev(new Framework.Web.Core.Navigation.QueryArgNavigation());
        }

        /// <summary>
        /// Same pattern as m_activate_Click, with DeactiveSuccess as the success handler and
        /// DeactivateApplication as the service call.
        /// </summary>
        private void m_deactivate_Click(object sender, EventArgs e)
        {
            using (Vip.DomainModel.Events.DomainEvents.ActionSuccess.Register(this.DeactiveSuccess))
            {
                using (Vip.DomainModel.Events.DomainEvents.PublishingError.Register(this.Error))
                {
                    RentaRel.Framework.ObjectBuilder.GetInstance<global::Application.ServiceLayer.IApplicationServices>().DeactivateApplication(this.EditedApplicationID);
                }
            }
            RefreshInfoLabels();
        }
        
        /// <summary>
        /// Same pattern again with PublishSuccess. The click reaches here through the m_confirm
        /// dialog bound to this button.
        /// </summary>
        private void m_publish_Click(object sender, EventArgs e)
        {
            using (Vip.DomainModel.Events.DomainEvents.ActionSuccess.Register(this.PublishSuccess))
            {
                using (Vip.DomainModel.Events.DomainEvents.PublishingError.Register(this.Error))
                {
                    RentaRel.Framework.ObjectBuilder.GetInstance<global::Application.ServiceLayer.IApplicationServices>().PublishApplication(this.EditedApplicationID);
                }
            }
            RefreshInfoLabels();
        }

        /// <summary>
        /// Registers four handlers (success, empty name, duplicate name, general error) for the
        /// whole save. Which messages appear depends on which domain events the service raises
        /// during validation and saving.
        /// </summary>
        private void m_save_Click(object sender, EventArgs e)
        {

            using (Vip.DomainModel.Events.DomainEvents.ActionSuccess.Register(this.Success))
            {
                using (Vip.DomainModel.Events.DomainEvents.RenameErrorEmptyName.Register(this.RenameErrorEmptyName))
                {
                    using (Vip.DomainModel.Events.DomainEvents.RenameErrorNameExist.Register(this.RenameErrorNameExist))
                    {
                        using (Vip.DomainModel.Events.DomainEvents.Error.Register(this.Error))
                        {
                            // An existing record passes its ID to IsValidName and a new one passes
                            // null. Because of &&, attributes are validated only after the name
                            // passes.
                            int? id = (this.EditedApplicationID > 0) ? this.EditedApplicationID : (int?)null;
                            if (RentaRel.Framework.ObjectBuilder.GetInstance<global::Application.ServiceLayer.IApplicationServices>().IsValidName(id, this.m_name.Text) && ValidateAttributes())
                            {                                
                                if (!this.IsNewApplication)
                                {                                    
                                    this.EditedApplication = RentaRel.Framework.ObjectBuilder.GetInstance<global::Application.ServiceLayer.IApplicationServices>().UpdateApplication(this.EditedApplicationID, this.m_name.Text, this.m_description.Text);
                                }
                                else
                                {                                    
                                    this.EditedApplication = RentaRel.Framework.ObjectBuilder.GetInstance<global::Application.ServiceLayer.IApplicationServices>().CreateNewApplication(this.m_name.Text, this.m_description.Text);
                                    // Storing the new ID in ViewState turns later postbacks into
                                    // edits of this record. For example, -1 becomes 12, so
                                    // IsNewApplication is now false.
                                    this.EditedApplicationID = this.EditedApplication.Id;
                                    this.m_id.Text = this.EditedApplication.Id.ToString();                                    
                                }
                                // Attributes are saved only after the application row exists, so
                                // SaveAttributes can hand the attribute control a real ID.
                                SaveAttributes();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies only on the first request. For an existing, editable record: Published=false
        /// shows only Publish; Published=true, Active=false shows only Activate; both true shows
        /// only Deactivate. New or non-editable records get none of the three.
        /// </summary>
        private void SetButtonVisibility()
        {
            if (!this.Page.IsPostBack)
            {
                // Save is shown only when the navigation parameters made the form editable.
                this.m_save.Visible = this.IsEnabled;
                if (this.EditedApplication != null)
                {
                    #region Publish button
                    bool publishVisibility = !this.EditedApplication.Published;
                    #endregion

                    #region Activate button
                    bool activateVisibility = !this.EditedApplication.Active;
                    #endregion

                    this.m_publish.Visible = !this.IsNewApplication & publishVisibility & this.IsEnabled;
                    this.m_activate.Visible = !this.IsNewApplication & !publishVisibility & activateVisibility & this.IsEnabled; 
                    this.m_deactivate.Visible = !this.IsNewApplication & !publishVisibility & !activateVisibility & this.IsEnabled; 
                }
                else
                {
                    this.m_publish.Visible = false;
                    this.m_activate.Visible = false;
                    this.m_deactivate.Visible = false;
                }
            }
        }

        /// <summary>
        /// Reapplies IsEnabled on every request, so the inputs follow the ViewState flag even if it
        /// changed after the child controls were built.
        /// </summary>
        private void SetEnableProperty()
        {
            this.m_name.Enabled = this.IsEnabled;
            this.m_description.Enabled = this.IsEnabled;
        }

        /// <summary>
        /// Loads the record only for a positive ID. A PublishingError raised during the load shows
        /// the general error message through the Error delegate.
        /// </summary>
        private void UploadEditedApplication()
        {
            using (Vip.DomainModel.Events.DomainEvents.PublishingError.Register(this.Error))
            {
                if (!this.IsNewApplication)
                {
                    this.EditedApplication = RentaRel.Framework.ObjectBuilder.GetInstance<global::Application.ServiceLayer.IApplicationServices>().GetById(this.EditedApplicationID);
                }
            }
        }

        /// <summary>
        /// Prefers the record already held in memory, which is only the case on the first request
        /// or after a save. Otherwise it reads the record again through the service by the
        /// ViewState ID, which gives the state after an activate, deactivate or publish call.
        /// </summary>
        private void RefreshInfoLabels()
        {
            var app = this.EditedApplication ?? RentaRel.Framework.ObjectBuilder.GetInstance<global::Application.ServiceLayer.IApplicationServices>().GetById(this.EditedApplicationID); 
            if (app.Published)
            {
                m_PublishedLabel.CssClass = "CSS_YES";
                m_PublishedLabel.Text = Resources.PolishResources.Yes;
            }
            else
            {
                m_PublishedLabel.CssClass = "CSS_NO";
                m_PublishedLabel.Text = Resources.PolishResources.No;
            }

            if (app.Active)
            {
                m_ActiveLabel.CssClass = "CSS_YES";
                m_ActiveLabel.Text = Resources.PolishResources.Yes;
            }
            else
            {
                m_ActiveLabel.CssClass = "CSS_NO";
                m_ActiveLabel.Text = Resources.PolishResources.No;
            }
        }

        #endregion
    }
}
