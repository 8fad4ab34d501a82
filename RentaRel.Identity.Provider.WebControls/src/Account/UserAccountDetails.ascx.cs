/*
 * Renders and saves one user account as an edit form: a table of text boxes for names,
 * identifiers, address and contact data, plus an activity label and a button that activates or
 * deactivates the account. The constructor builds the whole control tree, and pre-render loads
 * account data on the first request, applies the Editable flag and refreshes the activity state.
 * SaveData validates the form and calls the account service to update or create the account.
 * Results come back through domain event handlers registered in using blocks around each service
 * call, which turn them into messages; host callbacks then receive the account id.
 */
using System;
using Account.ServiceLayer;
using Account.ServiceLayer.Utils.CredentialsValidation;
using Account.ServiceLayer.Utils.CredentialsValidation.Abstract;
using Vip.DomainModel.Events;
using System.Web.UI.WebControls;
using RentaRel.Framework;
using RentaRel.Framework.Web.Utility;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Account.Resources;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.Utility;
using System.Web.UI;

namespace RentaRel.Identity.Provider.WebControls.Account
{
    public class UserAccountDetails : MessageControl
    {
        /// <summary>
        /// Hook for the host to veto a save; SaveData calls it after its own checks and stops with
        /// a message when it returns false.
        /// </summary>
        public delegate bool ValidateAttributesForUserDelegate();
        /// <summary>
        /// Invoked as a multicast delegate, so with several subscribers only the value of the last
        /// one decides.
        /// </summary>
        public event ValidateAttributesForUserDelegate ValidateAttributesForUser;

        /// <summary>
        /// Host callbacks that receive the account id after a save; SaveNewUserAccount is given the
        /// id of the newly created account.
        /// </summary>
        public Action<int> SaveNewUserAccount;
        public Action<int> SaveExistUserAccount;

        protected TextBoxControl m_AccFirstNameTB;
        protected TextBoxControl m_AccSurnameTB;
        protected TextBoxControl m_AccIdentTB;
        protected TextBoxControl m_AccIdentSecondTB;
        protected TextBoxControl m_AccCityTB;
        protected TextBoxControl m_AccStreetTB;
        protected TextBoxControl m_AccStreetNoTB;
        protected TextBoxControl m_AccLoginNameTB;
        protected TextBoxControl m_AccPhoneNumberTB;
        protected TextBoxControl m_AccEmailTB;
        protected MaskedTextBoxControl m_AccZipCodeTB;
        protected Label m_IsActiveLab;
        public Button m_activitySwitchButton;
        protected Panel m_EditPanel;

        /// <summary>
        /// Built once in the constructor and reused as handlers each time SaveData registers for
        /// domain events.
        /// </summary>
        private readonly Action m_UpdateSuccess;
        private readonly Action m_InsertSuccess;
        private readonly Action m_Error;

        /// <summary>
        /// Username validator from the credentials validation factory; SaveData rejects the login
        /// name when its result is not valid.
        /// </summary>
        private IRegexValidator m_usernameValidator = null;

        public UserAccountDetails()
        {
            // Styles are set before the child controls are built because CreateMyChildControls
            // reads them. Changing these properties later does not restyle cells that already
            // exist.
            LabelStyle = "CSS_Label";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";
            CheckBoxStyle = "CSS_CheckBox";

            // Building the controls in the constructor puts them in the tree before posted values
            // and view state are loaded, so text box contents survive postbacks.
            CreateInternalControls();
            CreateMyChildControls();

            m_Error = (() => AddMessage(PolishResources.ErrorOccuredMsg, VALIDATOR_TYPE.VALID_ERROR));
            m_InsertSuccess = (() => AddMessage(PolishResources.SaveNewAccountSuccess + ".", VALIDATOR_TYPE.VALID_SUCCESS));
            // The update handler also sets UpdateIsSuccess, which SaveData checks before calling
            // SaveExistUserAccount.
            m_UpdateSuccess = (() => UpdateSuccessfull());
            m_usernameValidator = RentaRel.Framework.ObjectBuilder.GetInstance<CredentialsValidationFactory>().GetInstance(ValidationType.Username);
        }

        private void CreateInternalControls()
        {
            m_AccFirstNameTB = new TextBoxControl();
            m_AccLoginNameTB = new TextBoxControl();
            m_AccIdentTB = new TextBoxControl();
            m_AccIdentSecondTB = new TextBoxControl();
            m_AccCityTB = new TextBoxControl();
            m_AccStreetTB = new TextBoxControl();
            m_AccStreetNoTB = new TextBoxControl();
            m_AccSurnameTB = new TextBoxControl();
            m_AccPhoneNumberTB = new TextBoxControl();
            m_AccEmailTB = new TextBoxControl();
            m_AccZipCodeTB = new MaskedTextBoxControl();

            // MaskedTextBoxControl fits in this TextBoxControl array, so the zip code box gets the
            // same base class as the others.
            foreach (var tb in new TextBoxControl[] { m_AccFirstNameTB, m_AccLoginNameTB, m_AccIdentTB, m_AccIdentSecondTB, m_AccCityTB, m_AccStreetTB, m_AccStreetNoTB, m_AccSurnameTB, m_AccPhoneNumberTB, m_AccEmailTB, m_AccZipCodeTB })
            {
                tb.CssClass = "CSS_TextBox";
            }
            m_EditPanel = new Panel();
            m_activitySwitchButton = new Button();
            m_IsActiveLab = new Label();
        }

        /// <summary>
        /// When true, pre-render hides the activity button no matter what the account state is.
        /// </summary>
        public bool HiddenActiveButton { get; set; }
        /// <summary>
        /// Set only by the update success handler; SaveData reads it right after UpdateAccount
        /// returns.
        /// </summary>
        private bool UpdateIsSuccess { get; set; }

        /// <summary>
        /// Values of zero or less mean a new account: FillControls loads nothing, the activity
        /// button stays hidden, and SaveData creates instead of updating.
        /// </summary>
        public int AccountId { get; set; }

        /// <summary>
        /// Resolved through ObjectBuilder on every access rather than held in a field.
        /// </summary>
        private static IUserAccountServiceLayer AccService
        {
            get
            {
                return RentaRel.Framework.ObjectBuilder.GetInstance<IUserAccountServiceLayer>();
            }
        }

        private static IPasswordAuthenticationServiceLayer PasswordAuthenticationServiceLayer
        {
            get
            {
                return RentaRel.Framework.ObjectBuilder.GetInstance<IPasswordAuthenticationServiceLayer>();
            }
        }

        public string ButtonStyle { get; set; }

        /// <summary>
        /// Defaults to false, so the inputs and the activity button render disabled unless the host
        /// sets it.
        /// </summary>
        public bool Editable { get; set; }

        public string LabelStyle { get; set; }

        public string TextBoxStyle { get; set; }

        public string CheckBoxStyle { get; set; }

        /// <summary>
        /// Lays out a four-column table in which each row holds a label (15%) and a text box (35%),
        /// twice. Labels of required fields get " *" and the CSS_TextReq class: first name,
        /// surname, login name and ident, which are the same fields AllRequiredFieldFilled checks.
        /// The last two rows span all four columns, one for the activity label and one for the
        /// right-aligned switch button.
        /// </summary>
        public void CreateMyChildControls()
        {
            m_EditPanel.ID = "m_EditPanel";
            m_EditPanel.Width = new Unit(100, UnitType.Percentage);
            m_EditPanel.Style[HtmlTextWriterStyle.TextAlign] = "left";

            Table table = new Table();
            table.Width = new Unit(100, UnitType.Percentage);
            table.Style[HtmlTextWriterStyle.TextAlign] = "left";
            table.Width = new Unit(100, UnitType.Percentage);
            table.CellSpacing = 2;
            table.CellPadding = 2;

            TableRow tRow = new TableRow();
            TableCell tCell = new TableCell();

            tCell.CssClass = "CSS_TextReq";
            tCell.Width = new Unit(15, UnitType.Percentage);
            Label lab = new Label();
            lab.Width = new Unit(100, UnitType.Percentage);
            lab.Text = PolishResources.FirstName + " *:";
            tCell.Controls.Add(lab);
            tRow.Cells.Add(tCell);

            // Fixed IDs keep each box's client ID stable between requests; the onchange script set
            // in OnPreRender relies on these client IDs.
            this.m_AccFirstNameTB.ID = "m_AccFirstNameTB";
            this.m_AccFirstNameTB.Width = new Unit(98, UnitType.Percentage);
            // MaxLength limits what the browser accepts; SaveData does not check lengths again.
            this.m_AccFirstNameTB.MaxLength = 30;
            tCell = new TableCell();
            tCell.CssClass = this.LabelStyle;
            tCell.Width = new Unit(35, UnitType.Percentage);
            tCell.Controls.Add(this.m_AccFirstNameTB);
            tRow.Cells.Add(tCell);

            tCell = new TableCell();
            tCell.CssClass = "CSS_TextReq";
            tCell.Width = new Unit(15, UnitType.Percentage);
            lab = new Label();
            lab.Width = new Unit(100, UnitType.Percentage);
            lab.Text = PolishResources.Surname + " *:";
            tCell.Controls.Add(lab);
            tRow.Cells.Add(tCell);

            this.m_AccSurnameTB.ID = "m_AccSurnameTB";
            this.m_AccSurnameTB.Width = new Unit(98, UnitType.Percentage);
            this.m_AccSurnameTB.MaxLength = 30;
            tCell = new TableCell();
            tCell.CssClass = this.LabelStyle;
            tCell.Width = new Unit(35, UnitType.Percentage);
            tCell.Controls.Add(this.m_AccSurnameTB);
            tRow.Cells.Add(tCell);

            table.Rows.Add(tRow);

            tRow = new TableRow();
            tCell = new TableCell();
            tCell.CssClass = "CSS_TextReq";
            tCell.Width = new Unit(15, UnitType.Percentage);
            lab = new Label();
            lab.Width = new Unit(100, UnitType.Percentage);
            lab.Text = PolishResources.AccountLoginName + " *:";
            tCell.Controls.Add(lab);
            tRow.Cells.Add(tCell);

            this.m_AccLoginNameTB.ID = "m_AccLoginNameTB";
            this.m_AccLoginNameTB.Width = new Unit(98, UnitType.Percentage);
            this.m_AccLoginNameTB.MaxLength = 30;
            tCell = new TableCell();
            tCell.CssClass = this.LabelStyle;
            tCell.Width = new Unit(35, UnitType.Percentage);
            tCell.Controls.Add(this.m_AccLoginNameTB);
            tRow.Cells.Add(tCell);

            table.Rows.Add(tRow);

            tRow = new TableRow();
            tCell = new TableCell();
            tCell.CssClass = "CSS_TextReq";
            lab = new Label();
            lab.Width = new Unit(100, UnitType.Percentage);
            lab.Text = PolishResources.Ident + " *:";
            tCell.Controls.Add(lab);
            tRow.Cells.Add(tCell);

            this.m_AccIdentTB.ID = "m_AccIdentTB";
            this.m_AccIdentTB.Width = new Unit(98, UnitType.Percentage);
            this.m_AccIdentTB.MaxLength = 20;
            tCell = new TableCell();
            tCell.CssClass = this.LabelStyle;
            tCell.Controls.Add(this.m_AccIdentTB);

            tRow.Cells.Add(tCell);
            tCell = new TableCell();
            tCell.CssClass = this.LabelStyle;
            lab = new Label();
            lab.Width = new Unit(100, UnitType.Percentage);
            lab.Text = PolishResources.IdentSecond + ":";
            tCell.Controls.Add(lab);
            tRow.Cells.Add(tCell);

            this.m_AccIdentSecondTB.ID = "m_AccIdentSecondTB";
            this.m_AccIdentSecondTB.Width = new Unit(98, UnitType.Percentage);
            this.m_AccIdentSecondTB.CssClass = this.TextBoxStyle;
            this.m_AccIdentSecondTB.MaxLength = 20;
            tCell = new TableCell();
            tCell.CssClass = this.LabelStyle;
            tCell.Controls.Add(this.m_AccIdentSecondTB);
            tRow.Cells.Add(tCell);

            table.Rows.Add(tRow);

            tRow = new TableRow();
            tCell = new TableCell();
            tCell.CssClass = this.LabelStyle;
            lab = new Label();
            lab.Width = new Unit(100, UnitType.Percentage);
            lab.Text = PolishResources.City + ":";
            tCell.Controls.Add(lab);
            tRow.Cells.Add(tCell);

            this.m_AccCityTB.ID = "m_AccCityTB";
            this.m_AccCityTB.Width = new Unit(98, UnitType.Percentage);
            this.m_AccCityTB.CssClass = this.TextBoxStyle;
            this.m_AccCityTB.MaxLength = 30;
            tCell = new TableCell();
            tCell.CssClass = this.LabelStyle;
            tCell.Controls.Add(this.m_AccCityTB);
            tRow.Cells.Add(tCell);
            tCell = new TableCell();
            tCell.CssClass = this.LabelStyle;
            lab = new Label();
            lab.Width = new Unit(100, UnitType.Percentage);
            lab.Text = PolishResources.ZipCode + ":";
            tCell.Controls.Add(lab);
            tRow.Cells.Add(tCell);

            // The mask "99-999" shapes input in the browser, while SaveData repeats the check with
            // a regular expression on the server.
            this.m_AccZipCodeTB.ID = "m_AccZipCodeTB";
            this.m_AccZipCodeTB.Width = new Unit(98, UnitType.Percentage);
            this.m_AccZipCodeTB.CssClass = this.TextBoxStyle;
            this.m_AccZipCodeTB.MaxLength = 8;
            this.m_AccZipCodeTB.Mask = "99-999";
            tCell = new TableCell();
            tCell.CssClass = this.LabelStyle;
            tCell.Controls.Add(this.m_AccZipCodeTB);
            tRow.Cells.Add(tCell);

            table.Rows.Add(tRow);

            tRow = new TableRow();
            tCell = new TableCell();
            tCell.CssClass = this.LabelStyle;
            lab = new Label();
            lab.Width = new Unit(100, UnitType.Percentage);
            lab.Text = PolishResources.Street + ":";
            tCell.Controls.Add(lab);
            tRow.Cells.Add(tCell);

            this.m_AccStreetTB.ID = "m_AccStreetTB";
            this.m_AccStreetTB.Width = new Unit(98, UnitType.Percentage);
            this.m_AccStreetTB.CssClass = this.TextBoxStyle;
            this.m_AccStreetTB.MaxLength = 30;
            tCell = new TableCell();
            tCell.CssClass = this.LabelStyle;
            tCell.Controls.Add(this.m_AccStreetTB);
            tRow.Cells.Add(tCell);
            tCell = new TableCell();
            tCell.CssClass = this.LabelStyle;
            lab = new Label();
            lab.Width = new Unit(100, UnitType.Percentage);
            lab.Text = PolishResources.StreetNo + ":";
            tCell.Controls.Add(lab);
            tRow.Cells.Add(tCell);

            this.m_AccStreetNoTB.ID = "m_AccStreetNoTB";
            this.m_AccStreetNoTB.Width = new Unit(98, UnitType.Percentage);
            this.m_AccStreetNoTB.CssClass = this.TextBoxStyle;
            this.m_AccStreetNoTB.MaxLength = 8;
            tCell = new TableCell();
            tCell.CssClass = this.LabelStyle;
            tCell.Controls.Add(this.m_AccStreetNoTB);
            tRow.Cells.Add(tCell);
            table.Rows.Add(tRow);

            tRow = new TableRow();
            tCell = new TableCell();
            tCell.CssClass = this.LabelStyle;
            lab = new Label();
            lab.Width = new Unit(100, UnitType.Percentage);
            lab.Text = PolishResources.PhoneNumber + ":";
            tCell.Controls.Add(lab);
            tRow.Cells.Add(tCell);

            this.m_AccPhoneNumberTB.ID = "m_AccPhoneNumberTB";
            this.m_AccPhoneNumberTB.Width = new Unit(98, UnitType.Percentage);
            this.m_AccPhoneNumberTB.CssClass = this.TextBoxStyle;
            this.m_AccPhoneNumberTB.MaxLength = 20;
            tCell = new TableCell();
            tCell.CssClass = this.LabelStyle;
            tCell.Controls.Add(this.m_AccPhoneNumberTB);
            tRow.Cells.Add(tCell);
            tCell = new TableCell();
            tCell.CssClass = this.LabelStyle;
            lab = new Label();
            lab.Width = new Unit(100, UnitType.Percentage);
            lab.Text = PolishResources.Email + ":";
            tCell.Controls.Add(lab);
            tRow.Cells.Add(tCell);

            this.m_AccEmailTB.ID = "m_AccEmailTB";
            this.m_AccEmailTB.Width = new Unit(98, UnitType.Percentage);
            this.m_AccEmailTB.CssClass = this.TextBoxStyle;
            this.m_AccEmailTB.MaxLength = 50;
            tCell = new TableCell();
            tCell.CssClass = this.LabelStyle;
            tCell.Controls.Add(this.m_AccEmailTB);
            tRow.Cells.Add(tCell);

            table.Rows.Add(tRow);

            tRow = new TableRow();
            tCell = new TableCell();
            tCell.ColumnSpan = 4;
            lab = new Label();
            lab.Text = PolishResources.Activity + ": ";
            lab.CssClass = "CSS_BlueText";
            tCell.Controls.Add(lab);
            // The label's text stays in the tree between requests, and ToggleActivityStatusClick
            // reads it to decide whether to deactivate or activate.
            tCell.Controls.Add(this.m_IsActiveLab);
            tRow.Cells.Add(tCell);
            table.Rows.Add(tRow);

            tRow = new TableRow();
            tCell = new TableCell();
            tCell.Width = new Unit(100, UnitType.Percentage);
            tCell.ColumnSpan = 4;
            tCell.HorizontalAlign = HorizontalAlign.Right;
            this.m_activitySwitchButton.ID = "m_activitySwitchButton";
            this.m_activitySwitchButton.CssClass = ButtonStyle;
            tCell.Controls.Add(this.m_activitySwitchButton);
            tRow.Cells.Add(tCell);

            table.Rows.Add(tRow);

            this.m_EditPanel.Controls.Add(table);
            this.Controls.Add(m_EditPanel);
        }

        /// <summary>
        /// The click handler is attached at init, so on a postback it runs in the event phase,
        /// before OnPreRender refreshes the activity display.
        /// </summary>
        protected override void OnInit(EventArgs a_e)
        {
            base.OnInit(a_e);
            this.m_activitySwitchButton.Click += new System.EventHandler(this.ToggleActivityStatusClick);
        }

        /// <summary>
        /// Pre-render runs after any save or toggle on the same request, so the state it shows
        /// reflects those changes.
        /// </summary>
        protected override void OnPreRender(EventArgs a_e)
        {
            base.OnPreRender(a_e);
            ControlUtility.RegisterClientScript(this);
            ControlUtility.RegisterCss(this);

            // Text boxes are filled from the service only on the first request; on postbacks they
            // keep what the user posted, so edits are not overwritten.
            if (!Page.IsPostBack)
            {
                FillControls();
            }
            // Reapplied every time because the host may change Editable between requests.
            SetEnableProperty();
            if (HiddenActiveButton)
            {
                m_activitySwitchButton.Visible = false;
            }
            else if (AccountId > 0)
            {
                SetActiveValuesControl(AccountId);
            }

            // Client-side jQuery handler: changing the login name copies its value into the ident
            // box, which the user can still edit afterwards.
            m_AccLoginNameTB.Attributes["onchange"] = $"$('#{m_AccIdentTB.ClientID}').val($('#{m_AccLoginNameTB.ClientID}').val())";
        }

        /// <summary>
        /// Gate for activation. The account counts as having a password when the password service
        /// returns any info for it; otherwise an error message is added and the result is false.
        /// </summary>
        private bool ValidExistPasswordUserAccount(int a_accountId)
        {
            bool result = false;

            if (PasswordAuthenticationServiceLayer.GetPasswordInfo(a_accountId) != null)
            {
                result = true;
            }
            else
            {
                this.AddMessage(PolishResources.ValidationPasswordNotExist + ".", VALIDATOR_TYPE.VALID_ERROR);
            }

            return result;
        }

        /// <summary>
        /// Resets the activity label to "No" first, so a missing or new account shows as inactive.
        /// For AccountId 0 the button is hidden and nothing is loaded. If the service returns no
        /// account, the boxes stay as they are.
        /// </summary>
        public void FillControls()
        {
            this.m_IsActiveLab.Text = PolishResources.No;
            this.m_IsActiveLab.CssClass = "CSS_NO";
            if (AccountId <= 0)
            {
                this.m_activitySwitchButton.Visible = false;
                return;
            }
            // The SearchError handler is registered only for the lookup inside this block and
            // shows the generic error message.
            using (var v = DomainEvents.SearchError.Register(this.m_Error))
            {
                var accountDt = AccService.GetAccountById(AccountId);
                if (accountDt == null)
                    return;
                // Each value passes through TextHtmlEncoder.HtmlEncodeForTextBox before it goes
                // into a box.
                this.m_AccLoginNameTB.Text = TextHtmlEncoder.HtmlEncodeForTextBox(accountDt.Name);
                this.m_AccFirstNameTB.Text = TextHtmlEncoder.HtmlEncodeForTextBox(accountDt.FirstName);
                this.m_AccSurnameTB.Text = TextHtmlEncoder.HtmlEncodeForTextBox(accountDt.Surname);
                this.m_AccIdentTB.Text = TextHtmlEncoder.HtmlEncodeForTextBox(accountDt.PrimaryId);
                this.m_AccIdentSecondTB.Text = TextHtmlEncoder.HtmlEncodeForTextBox(accountDt.SecondaryId);
                this.m_AccCityTB.Text = TextHtmlEncoder.HtmlEncodeForTextBox(accountDt.City);
                this.m_AccStreetTB.Text = TextHtmlEncoder.HtmlEncodeForTextBox(accountDt.Street);
                this.m_AccStreetNoTB.Text = TextHtmlEncoder.HtmlEncodeForTextBox(accountDt.StreetNo);
                this.m_AccZipCodeTB.Text = TextHtmlEncoder.HtmlEncodeForTextBox(accountDt.ZipCode);
                this.m_AccEmailTB.Text = TextHtmlEncoder.HtmlEncodeForTextBox(accountDt.Email);
                this.m_AccPhoneNumberTB.Text = TextHtmlEncoder.HtmlEncodeForTextBox(accountDt.PhoneNumber);

                SetActiveValuesControl(AccountId);
            }

        }

        /// <summary>
        /// Queries the account again, independently of FillControls. When the account is active,
        /// the label reads Yes and the button offers Deactivate. When it is inactive, the label
        /// reads No and the button offers Activate. If no account is found, the label falls back to
        /// No and the button visibility is left unchanged.
        /// </summary>
        private void SetActiveValuesControl(int a_accId)
        {
            m_IsActiveLab.Text = PolishResources.No;
            m_IsActiveLab.CssClass = "CSS_NO";

            var accountDt = AccService.GetAccountById(a_accId);
            if (accountDt != null)
            {
                this.m_activitySwitchButton.Visible = true;
                this.m_activitySwitchButton.Text = accountDt.IsActive
                    ? PolishResources.Deactivate
                    : PolishResources.Activate;

                if (accountDt.IsActive)
                {
                    this.m_IsActiveLab.Text = PolishResources.Yes;
                    this.m_IsActiveLab.CssClass = "CSS_YES";
                }
                else
                {
                    this.m_IsActiveLab.Text = PolishResources.No;
                    this.m_IsActiveLab.CssClass = "CSS_NO";
                }
            }
        }

        /// <summary>
        /// Every input and the activity button follow Editable together; nothing here makes only
        /// some fields editable.
        /// </summary>
        private void SetEnableProperty()
        {
            this.m_AccCityTB.Enabled = Editable;
            this.m_AccEmailTB.Enabled = Editable;
            this.m_AccFirstNameTB.Enabled = Editable;
            this.m_AccIdentSecondTB.Enabled = Editable;
            this.m_AccIdentTB.Enabled = Editable;
            this.m_AccLoginNameTB.Enabled = Editable;
            this.m_AccPhoneNumberTB.Enabled = Editable;
            this.m_AccStreetNoTB.Enabled = Editable;
            this.m_AccStreetTB.Enabled = Editable;
            this.m_AccSurnameTB.Enabled = Editable;
            this.m_AccZipCodeTB.Enabled = Editable;
            this.m_activitySwitchButton.Enabled = Editable;
        }


        private void UpdateSuccessfull()
        {
            AddMessage(PolishResources.UpdateAccountSuccess + ".", VALIDATOR_TYPE.VALID_SUCCESS);
            UpdateIsSuccess = true;
        }

        /// <summary>
        /// Validation runs in a fixed order and stops at the first failure with one message:
        /// required fields, username rules, zip code format, then the host's attribute check. Only
        /// after all of them pass is the service called. For a positive AccountId the account is
        /// updated; otherwise a new one is created.
        /// </summary>
        public void SaveData()
        {
            if (!AllRequiredFieldFilled())
            {
                AddMessage(PolishResources.FillAllRequiredFields + ".", VALIDATOR_TYPE.VALID_ERROR);
                return;
            }

            // Runs against the raw text box value; whitespace is not trimmed here.
            if (!m_usernameValidator.Validate(this.m_AccLoginNameTB.Text).IsValid)
            {
                AddMessage(PolishResources.InvalidUsername, VALIDATOR_TYPE.VALID_ERROR);
                return;
            }

            // The null check comes first because Text.Trim() would throw on null. An empty or
            // all-space zip code skips the format check, so the field is optional.
            if (!string.IsNullOrEmpty(this.m_AccZipCodeTB.Text) && !string.IsNullOrEmpty(this.m_AccZipCodeTB.Text.Trim()))
            {
                // Only two digits, a hyphen and three digits pass after trimming: "12-345" is
                // accepted, while "12345" and "12-3456" are rejected.
                if (!System.Text.RegularExpressions.Regex.IsMatch(this.m_AccZipCodeTB.Text.Trim(), @"^(\d{2}-\d{3})$"))
                {
                    AddMessage(PolishResources.WrongZipCode, VALIDATOR_TYPE.VALID_ERROR);
                    return;
                }
            }

            // Skipped when nobody subscribed. A false result uses VALID_ERROR_NO_EFFECT instead of
            // VALID_ERROR.
            if (ValidateAttributesForUser != null)
            {
                if (!ValidateAttributesForUser())
                {
                    AddMessage(PolishResources.FillAttributes, VALIDATOR_TYPE.VALID_ERROR_NO_EFFECT);
                    return;
                }
            }

            // These handlers turn service errors and duplicate login name, primary id or secondary
            // id into messages, and they apply only to the service call made inside the nested
            // using blocks.
            using (var v = DomainEvents.Error.Register(this.m_Error))
            {
                using (var u = DomainEvents.AccountNameDuplicate.Register(() => AddMessage(PolishResources.AccountLoginNameDuplicate, VALIDATOR_TYPE.VALID_ERROR)))
                using (var p = DomainEvents.PrimaryIdDuplicate.Register(() => AddMessage(PolishResources.PrimaryIdDuplicate, VALIDATOR_TYPE.VALID_ERROR)))
                using (var s = DomainEvents.SecondaryIdDuplicate.Register(() => AddMessage(PolishResources.SecondaryIdDuplicate, VALIDATOR_TYPE.VALID_ERROR)))
                {
                    if (this.AccountId > 0)
                    {
                        // The success handler must run while UpdateAccount is executing, because
                        // UpdateIsSuccess is read immediately afterwards.
                        using (var x = DomainEvents.ActionSuccess.Register(m_UpdateSuccess))
                        {
                            // The zip code is the only value trimmed before it is stored; the
                            // other fields go through as typed.
                            AccService.UpdateAccount(this.AccountId, m_AccLoginNameTB.Text, m_AccSurnameTB.Text,
                                m_AccFirstNameTB.Text, m_AccIdentTB.Text, m_AccIdentSecondTB.Text, m_AccCityTB.Text,
                                m_AccZipCodeTB.Text.Trim(), m_AccStreetTB.Text, m_AccStreetNoTB.Text,
                                m_AccPhoneNumberTB.Text, m_AccEmailTB.Text);
                            // If the service reports an error or a duplicate without raising
                            // ActionSuccess, the flag stays unset and the host callback is
                            // skipped.
                            if (UpdateIsSuccess)
                            {
                                SaveExistUserAccount(AccountId);
                            }
                        }
                    }
                    else
                    {
                        using (var x = DomainEvents.ActionSuccess.Register(m_InsertSuccess))
                        {
                            var accountDt = AccService.CreateNewAccount(m_AccLoginNameTB.Text, m_AccSurnameTB.Text,
                                m_AccFirstNameTB.Text, m_AccIdentTB.Text, m_AccIdentSecondTB.Text, m_AccCityTB.Text,
                                m_AccZipCodeTB.Text.Trim(), m_AccStreetTB.Text, m_AccStreetNoTB.Text,
                                m_AccPhoneNumberTB.Text, m_AccEmailTB.Text);
                            // Success of a create is judged by the returned account, not by the
                            // ActionSuccess handler, which only adds the success message.
                            if (accountDt != null)
                            {
                                SaveNewUserAccount(accountDt.Id);
                                // Storing the new id makes later code in this request, such as the
                                // pre-render activity refresh, treat the control as showing an
                                // existing account.
                                this.AccountId = accountDt.Id;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the four fields marked with " *" in the layout. IsNullOrEmpty lets through a
        /// value of only spaces, so "   " counts as filled.
        /// </summary>
        private bool AllRequiredFieldFilled()
        {
            if (string.IsNullOrEmpty(m_AccFirstNameTB.Text))
                return false;
            if (string.IsNullOrEmpty(m_AccLoginNameTB.Text))
                return false;
            if (string.IsNullOrEmpty(m_AccSurnameTB.Text))
                return false;
            return !string.IsNullOrEmpty(m_AccIdentTB.Text);
        }

        /// <summary>
        /// The current state is read from the activity label as it was last rendered, not from the
        /// service. "Yes" leads to deactivation; anything else leads to activation, which first
        /// requires a stored password. Success and error handlers are scoped to the single service
        /// call, and pre-render then refreshes the label.
        /// </summary>
        private void ToggleActivityStatusClick(object sender, System.EventArgs e)
        {
            if (this.m_IsActiveLab.Text == PolishResources.Yes)
            {
                using (var v = DomainEvents.ActionSuccess.Register(() => AddMessage(PolishResources.DeactivatingAccountSuccess, VALIDATOR_TYPE.VALID_SUCCESS)))
                using (var p = DomainEvents.Error.Register(() => AddMessage(PolishResources.DeactivatingAccountError, VALIDATOR_TYPE.VALID_ERROR)))
                {
                    AccService.DeactivateAccount(AccountId);
                }
            }
            else if (ValidExistPasswordUserAccount(AccountId))
            {
                using (var v = DomainEvents.ActionSuccess.Register(() => AddMessage(PolishResources.ActivatingAccountSuccess, VALIDATOR_TYPE.VALID_SUCCESS)))
                using (var p = DomainEvents.Error.Register(() => AddMessage(PolishResources.ActivatingAccountError, VALIDATOR_TYPE.VALID_ERROR)))
                {
                    AccService.ActivateAccount(AccountId);
                }
            }
        }
    }
}
