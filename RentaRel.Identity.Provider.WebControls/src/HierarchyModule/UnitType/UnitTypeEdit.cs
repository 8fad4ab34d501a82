/*
 * An ASP.NET Web Forms control that edits a unit type's name, symbol and description, saves them
 * through the unit-type service, and publishes the unit type after a confirmation dialog. On the
 * first request, navigation parameters set the edited ID and the editable flag. These values and
 * the reload flag live in ViewState, so they survive postbacks. Click handlers run before
 * PreRender, and they set ReloadUnitType and m_ValidationSucceed to steer what PreRender does.
 * PreRender then reloads the entity, refills the boxes if flagged, and sets button visibility, the
 * dialog binding and the enabled state. Each action's result reaches the user through a
 * DomainEvent callback that is raised at the end of the handler.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.Resources;
using RentaRel.Identity.Provider.WebControls.Utility;
using DomainEvent = DomainModelEvents.DomainEvent;
using Hierarchy.ServiceLayer;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.UnitType
{
    using Unit = System.Web.UI.WebControls.Unit;
    using UnitType = System.Web.UI.WebControls.UnitType;

    public class UnitTypeEdit : ClaimDrivenControl
    {
        #region Properties

                /// <summary>
                /// Resolved from ObjectBuilder on every access, because nothing is cached in this
                /// control.
                /// </summary>
                private static IUnitTypeServices HierarchyUnitTypeService
        {
            get
            {
                return ObjectBuilder.GetInstance<IUnitTypeServices>();
            }
        }



        /// <summary>
        /// Not kept in ViewState, so it lasts only for the current request; UploadEditedUnitType
        /// reassigns it on every PreRender.
        /// </summary>
        public UnitTypeDT EditedUnitType { get; set; }

        /// <summary>
        /// Guid.Empty stands for "no unit type yet", and IsNewUnitType depends on it. The ID stays
        /// in ViewState after the first successful create.
        /// </summary>
        public Guid EditedUnitTypeId
        {
            get
            {
                if (ViewState["UNIT_TYPE_ID"] != null)
                    return (Guid)ViewState["UNIT_TYPE_ID"];
                
                return Guid.Empty;
            }
            set
            {
                ViewState["UNIT_TYPE_ID"] = value;
            }
        }

        /// <summary>
        /// Read back through ToString and TryParse, so a missing or unparsable value gives false
        /// and the fields stay disabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                if (ViewState["IS_ENABLED"] != null)
                {
                    bool result;
                    bool.TryParse(ViewState["IS_ENABLED"].ToString(), out result);
                    return result;
                }
                return false;
            }
            set
            {
                ViewState["IS_ENABLED"] = value;
            }
        }

        /// <summary>
        /// The getter casts with no null check. It relies on InitControl having stored a value on
        /// the first, non-postback request.
        /// </summary>
        public bool ReloadUnitType
        {
            get
            {
                return (bool)ViewState["ReloadUnitType"];
            }
            set
            {
                ViewState["ReloadUnitType"] = value;
            }
        }
        #endregion

        #region Fields

        private readonly Button m_back;
        private readonly TextBoxControl m_description;
        private readonly TextBox m_symbol;
        private readonly TextBox m_name;
        private readonly Button m_save;
        private readonly Button m_publish;
        private DialogBoxControl m_confirm;
        /// <summary>
        /// Lasts one request and is never persisted. It becomes true after a save that passes
        /// validation or after a successful publish, and SetSaveButtonVisibility then hides Save
        /// for this render only.
        /// </summary>
        private bool m_ValidationSucceed = false;

        #endregion

        /// <summary>
        /// Child controls are created here rather than in CreateChildControls, so OnInit can
        /// already read m_save.ClientID and m_publish.ClientID. The style defaults can be
        /// overridden before CreateChildControls reads them.
        /// </summary>
        public UnitTypeEdit()
        {
            m_name = new TextBox();
            m_description = new TextBoxControl();
            m_symbol = new TextBox();
            m_save = new Button();
            m_back = new Button();
            m_publish = new Button();
            m_confirm = new DialogBoxControl { UsePostBack = true };

            LabelStyle = "CSS_Label";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";
            CheckBoxStyle = "CSS_CheckBox";
        }
        /// <summary>
        /// Stays true until a create succeeds and SaveChangesAndSetMessage stores the returned Id.
        /// </summary>
        public bool IsNewUnitType
        {
            get
            {
                return Equals(EditedUnitTypeId, Guid.Empty);
            }
        }
        public string ButtonStyle { get; set; }
        public string CheckBoxStyle { get; set; }
        public string LabelStyle { get; set; }
        public string TextBoxStyle { get; set; }

        #region Life cycle

        /// <summary>
        /// Lays out four columns. The first row holds the name and symbol labels and boxes at
        /// 15/35/15/35 percent, the second row puts the description in a box spanning three
        /// columns, and the last row holds the buttons and the confirm dialog.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            var table = new Table();
            table.Width = new Unit(100, UnitType.Percentage);
            table.Style[HtmlTextWriterStyle.TextAlign] = "left";
            table.CellSpacing = 0;
            table.CellPadding = 4;
            var row = new TableRow();
            var cell3 = new TableCell();
            cell3.Width = new Unit(15, UnitType.Percentage);
            cell3.Text = PolishResources.UnitTypeName + "&nbsp;*:";
            cell3.CssClass = "CSS_TextReq"; 
            row.Cells.Add(cell3);
            var cell1 = new TableCell();
            cell1.Width = new Unit(35, UnitType.Percentage);
            cell1.CssClass = LabelStyle;
            m_name.CssClass = TextBoxStyle;
            m_name.Enabled = IsEnabled;
            m_name.Width = new Unit(100, UnitType.Percentage);
            m_name.MaxLength = 50;
            m_name.Style[HtmlTextWriterStyle.Position] = "relative";
            cell1.Controls.Add(m_name);
            row.Cells.Add(cell1);
            table.Rows.Add(row);
            // The symbol cells go into the same row object as the name cells, which makes the
            // first row four columns wide.
            var cell5 = new TableCell();
            cell5.Width = new Unit(15, UnitType.Percentage);
            cell5.Text = PolishResources.Symbol + "&nbsp;*:";
            cell5.CssClass = "CSS_TextReq";  
            row.Cells.Add(cell5);
            var cell4 = new TableCell();
            cell4.Width = new Unit(35, UnitType.Percentage);
            cell4.CssClass = LabelStyle;
            m_symbol.CssClass = TextBoxStyle;
            m_symbol.Enabled = IsEnabled;
            m_symbol.Width = new Unit(100, UnitType.Percentage);
            m_symbol.MaxLength = 8;
            m_symbol.Style[HtmlTextWriterStyle.Position] = "relative";
            cell4.Controls.Add(m_symbol);
            row.Cells.Add(cell4);
            table.Rows.Add(row);

            row = new TableRow();
            var cell6 = new TableCell();
            cell6.Width = new Unit(15, UnitType.Percentage);
            cell6.Text = PolishResources.Description + ":";
            cell6.VerticalAlign = VerticalAlign.Top;
            cell6.CssClass = LabelStyle;
            row.Cells.Add(cell6);
            var cell2 = new TableCell();
            cell2.Width = new Unit(85, UnitType.Percentage);
            cell2.CssClass = LabelStyle;
            // The description is a multiline box 100 pixels high and at most 255 characters long.
            // The name allows 50 characters and the symbol allows 8.
            m_description.Height = new Unit(100, UnitType.Pixel);
            m_description.CssClass = TextBoxStyle;
            m_description.Enabled = IsEnabled;
            m_description.Width = new Unit(100, UnitType.Percentage);
            m_description.TextMode = TextBoxMode.MultiLine;
            m_description.MaxLength = 255;
            m_description.Wrap = true;
            cell2.Controls.Add(m_description);
            cell2.ColumnSpan = 3;
            row.Cells.Add(cell2);
            table.Rows.Add(row);

            row = new TableRow();
            var cell7 = new TableCell();

            cell7.Width = new Unit(100, UnitType.Percentage);
            cell7.ColumnSpan = 4;
            cell7.Style[HtmlTextWriterStyle.TextAlign] = "right";
            m_back.Text = PolishResources.Back;
            m_back.Click += m_back_Click;
            m_back.CssClass = ButtonStyle;
            cell7.Controls.Add(m_back);
            m_save.Text = PolishResources.Save;
            m_save.Click += m_save_Click;
            m_save.CssClass = ButtonStyle;
            cell7.Controls.Add(m_save);
            m_publish.Text = PolishResources.Publish;
            m_publish.Click += OnPublish;
            m_publish.CssClass = ButtonStyle;
            cell7.Controls.Add(m_publish);

            // The dialog is set up as a Confirm dialog here, but its target element is set later
            // in SetConfirmBinding.
            m_confirm.ID = "m_confirm";
            m_confirm.Visible = true;
            m_confirm.OKText = PolishResources.Yes;

            m_confirm.CancelText = PolishResources.Cancel;
            m_confirm.Title = PolishResources.Confirm;
            m_confirm.Text = PolishResources.PublishUnitConfirm;
            m_confirm.Type = RentaRel.Framework.Web.Core.WebControls.eDialogType.Confirm;
            m_confirm.BoxHeight = 120;
            m_confirm.Draggable = false;
            m_confirm.Resizable = false;

            cell7.Controls.Add(m_confirm);
            row.Cells.Add(cell7);
            table.Rows.Add(row);
            // Adding at Controls.Count places the table after any controls that
            // base.CreateChildControls added.
            Controls.AddAt(Controls.Count, table);
        }

        /// <summary>
        /// On postbacks it returns at once, so the ViewState values from the first load stay as
        /// they were. On first load the Editable parameter counts only if it parses as true; "yes"
        /// or a missing key leaves the fields disabled. A non-empty ID is parsed as a Guid, and a
        /// malformed one makes the constructor throw FormatException. A valid ID also sets
        /// ReloadUnitType so that FillControls fills the boxes.
        /// </summary>
        public override void InitControl(QueryArgNavigation a_navigationArg)
        {
            base.InitControl(a_navigationArg);

            if (Page.IsPostBack)
                return;
              ReloadUnitType = false;
            //load query params
            if (a_navigationArg.Params.ContainsKey("Editable"))
            {
                IsEnabled = bool.TryParse(a_navigationArg.Params["Editable"], out bool editable) && editable;
            }
            if (a_navigationArg.Params.ContainsKey("ID") && !string.IsNullOrEmpty(a_navigationArg.Params["ID"]))
            {
                EditedUnitTypeId = new Guid(a_navigationArg.Params["ID"]);
                ReloadUnitType = true;
            }           
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Either of the two claim values can drive the Visible property of Save and Publish.
            // The Set*Visibility methods unregister a button whenever its own rules hide it.
            var claimValues = new[] { "VIP_HUNT_LCL_EDT", "VIP_HUNT_EDT" };
            // Set dynamic modifiable properties. 
            // Add the controls with the expressions to the dynamic handler.
            ClaimDrivenModifier.AddControlToModify(m_save.ClientID, "Visible", new ClaimsDrivenModifierExpression(claimValues, ExpressionType.ClaimValue));
            ClaimDrivenModifier.AddControlToModify(m_publish.ClientID, "Visible", new ClaimsDrivenModifierExpression(claimValues, ExpressionType.ClaimValue));
        }

        /// <summary>
        /// The order matters. The entity is reloaded first, so filling the boxes and the visibility
        /// checks see any save or publish done in this request's click handler. The confirm binding
        /// uses m_publish.ClientID after visibility has been settled.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            UploadEditedUnitType();           
            FillControls();
            SetButtonVisibility();
            SetConfirmBinding();
            SetEnableProperty();
        }

        #endregion

        #region Set page logic

        /// <summary>
        /// The boxes are filled only when ReloadUnitType is set, so an ordinary postback keeps the
        /// text the user typed. The flag is cleared afterwards, so the boxes are filled just once
        /// per request that asks for it.
        /// </summary>
        private void FillControls()
        {
            if (EditedUnitType != null && ReloadUnitType)
            {
                m_name.Text = TextHtmlEncoder.HtmlEncodeForTextBox(EditedUnitType.Name);
                m_description.Text = TextHtmlEncoder.HtmlEncodeForTextBox(EditedUnitType.Description);
                m_symbol.Text = TextHtmlEncoder.HtmlEncodeForTextBox(EditedUnitType.Symbol);
                ReloadUnitType = false;
            }
        }

        private void UploadEditedUnitType()
        {          
             // For a new unit type this is called with Guid.Empty, so what comes back depends on
             // how the service handles that ID.
             EditedUnitType = HierarchyUnitTypeService.GetUnitTypeById(EditedUnitTypeId);
        }

        #endregion

        #region Publish logic

        /// <summary>
        /// If the service accepts the publish, the entity is fetched again, marked Published and
        /// Save is hidden. The service's message is shown as information on success and as a
        /// validation error on failure. ReloadUnitType refills the boxes from stored data in either
        /// case.
        /// </summary>
        private void OnPublish(object sender, EventArgs e)
        {
            var message = new DomainEvent();

            var (IsValid, Message) = HierarchyUnitTypeService.PublishWithMessage(EditedUnitTypeId);
            
            if (IsValid)
                UpdatePublicationStatus();

            SetMessageEvent(IsValid, message, Message);
            message.RaiseMessage();
            ReloadUnitType = true;
        }
        private void UpdatePublicationStatus()
        {
            EditedUnitType = HierarchyUnitTypeService.GetUnitTypeById(EditedUnitTypeId);
            EditedUnitType.Published = true;
            HideSaveButton();
        }
        private void HideSaveButton()
        {
            m_ValidationSucceed = true;
        }
        #endregion

        #region Save logic

        private void m_back_Click(object sender, EventArgs e)
        {
            MovePrev(new QueryArgNavigation());
        }

        private void m_save_Click(object sender, EventArgs e)
        {
            //By default is creating a new UnitType, unless the ID is defined.
            var unitTypeID = new Guid();

            // if now we are not creating a new UnitType.
            if (EditedUnitTypeId != Guid.Empty)
                unitTypeID = EditedUnitTypeId;

            var message = new DomainEvent();

            // Only the name and symbol are validated, and the description is passed straight to
            // the save. The result goes into m_ValidationSucceed, so a successful save also hides
            // Save in this request's PreRender.
            var (ValidationSucced, Message) = HierarchyUnitTypeService.GetValidationStatusWithMessage(unitTypeID, m_name.Text, m_symbol.Text);
            m_ValidationSucceed = ValidationSucced;

            SaveChangesAndSetMessage(m_ValidationSucceed, message, Message);
            message.RaiseMessage();
        }

        /// <summary>
        /// When validation fails, it returns before ReloadUnitType is set, so the rejected input
        /// stays in the boxes. When it passes, an existing unit type is updated and a new one is
        /// created. Storing the new Id makes later saves update instead of create again. A null
        /// result from the service turns the message into an error. The success text is the message
        /// that the validation call returned.
        /// </summary>
        private void SaveChangesAndSetMessage(bool newUTIsValid, DomainEvent actionMessage, string message)
        {
            if (!newUTIsValid)
            {
                actionMessage.SetCallback(() => AddMessage(message, VALIDATOR_TYPE.VALIDATION_ERROR));
                return;
            }

            if (!IsNewUnitType)
                EditedUnitType =  HierarchyUnitTypeService.UpdateUnitType(EditedUnitTypeId, m_name.Text, m_symbol.Text, m_description.Text);
            else
            {
                EditedUnitType = HierarchyUnitTypeService.CreateNewUnitType(m_name.Text, m_symbol.Text, m_description.Text);
                if (EditedUnitType != null)
                    EditedUnitTypeId = EditedUnitType.Id;
            }
            var editionIsSuccess = EditedUnitType != null;

            SetMessageEvent(editionIsSuccess, actionMessage, message);

            ReloadUnitType = true;
        }
        /// <summary>
        /// The message is not shown here. It is registered as a callback, and AddMessage runs only
        /// when the caller calls RaiseMessage.
        /// </summary>
        private void SetMessageEvent(bool editionSuccess, DomainEvent actionMessage, string message)
        {
            if (!editionSuccess)
            {
                actionMessage.SetCallback(() => AddMessage(message, VALIDATOR_TYPE.VALIDATION_ERROR));
                return;
            }
            actionMessage.SetCallback(() => AddMessage(message, VALIDATOR_TYPE.INFORMATION));
        }

        #endregion

        #region UI configuration

        private void SetButtonVisibility()
        {
            SetSaveButtonVisibility(m_save);
            SetPublishButtonVisibility(m_publish);
        }
        private void SetConfirmBinding()
        {
            m_confirm.ElementID = m_publish.ClientID;
        }
        /// <summary>
        /// Publish is shown only when editing is allowed, an entity has been loaded and it is not
        /// yet published. A new unit type that has not been saved gets no Publish button.
        /// </summary>
        private void SetPublishButtonVisibility(Button m_publish)
        {
            m_publish.Visible = IsEnabled && EditedUnitType != null && !EditedUnitType.Published;
            if (!m_publish.Visible)
            {
                ClaimDrivenModifier.RemoveControlToModify(m_publish.ClientID);
            }
        }
        /// <summary>
        /// m_ValidationSucceed is not persisted, so a Save hidden after a successful save shows
        /// again on the next postback while IsEnabled is true.
        /// </summary>
        private void SetSaveButtonVisibility(Button m_save)
        {
            if (IsEnabled && !m_ValidationSucceed)
            {
                m_save.Visible = true;
                return;
            }
            m_save.Visible = false;
            ClaimDrivenModifier.RemoveControlToModify(m_save.ClientID);
        }
        /// <summary>
        /// The enabled state is set again from the current IsEnabled, so the boxes match it even if
        /// it changed after CreateChildControls first set them.
        /// </summary>
        private void SetEnableProperty()
        {
            m_name.Enabled = IsEnabled;
            m_description.Enabled = IsEnabled;
            m_symbol.Enabled = IsEnabled;
        }
        #endregion
    }
}
