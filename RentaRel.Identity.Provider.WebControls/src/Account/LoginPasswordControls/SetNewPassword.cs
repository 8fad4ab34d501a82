/*
 * Renders a form that sets a new password and expiration date for one account, with an account
 * header and the current password limits below it. The constructor builds the whole control tree
 * once. Assigning a new AccountId reloads the header and the password info from the service
 * layers. Pre-render applies Editable and HiddenActionButton, reloads the password info, wires the
 * Enter key to the save button and masks the password boxes. SaveData validates the input and
 * calls the password service with handlers registered on domain events. The handlers report the
 * outcome as messages, and on success SaveNewUserPassword is called with the account id.
 */
using System;
using System.Collections.Generic;
using Account.ServiceLayer;
using RentaRel.Framework;
using RentaRel.Framework.Environment;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Framework.Web.Utility;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Account.Resources;
using RentaRel.Identity.Provider.WebControls.Account.Utils;
using RentaRel.Identity.Provider.WebControls.Common;
using Vip.DomainModel.Events;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace RentaRel.Identity.Provider.WebControls.Account.LoginPasswordControls
{
    public class SetNewPassword : MessageControl
    {
        #region Delegates
        /// <summary>
        /// Called with AccountId from SaveData, only after the ActionSuccess handler has set
        /// SaveIsSuccess during the service call.
        /// </summary>
        public Action<int> SaveNewUserPassword;
        #endregion

        #region Properties

        private int m_accountId;
        /// <summary>
        /// Reassigning the current value does nothing, so services are queried only on a real
        /// change; since the field starts at 0, setting 0 on a fresh control triggers no load.
        /// </summary>
        public int AccountId
        {
            get => m_accountId;
            set
            {
                if (m_accountId == value)
                {
                    return;
                }
                m_accountId = value;
                RefreshControls();
            }
        }

        /// <summary>
        /// Resolved through ObjectBuilder on every access; this class keeps no instance.
        /// </summary>
        private static IUserAccountServiceLayer AccountServiceLayer
            => ObjectBuilder.GetInstance<IUserAccountServiceLayer>();

        public string ButtonStyle { get; set; }
        /// <summary>
        /// Read at pre-render by SetEnableProperty: it sets the save button's visibility and
        /// whether the three inputs are enabled.
        /// </summary>
        public bool Editable { get; set; }
        public string LabelStyle { get; set; }

        private static IPasswordAuthenticationServiceLayer PasswordAuthenticationServiceLayer
            => ObjectBuilder.GetInstance<IPasswordAuthenticationServiceLayer>();

        public string TextBoxStyle { get; set; }
        
        private bool SaveIsSuccess { get; set; }
        /// <summary>
        /// When true, pre-render hides the save button after SetEnableProperty has run, so it
        /// overrides Editable; SaveData can still be called directly.
        /// </summary>
        public bool HiddenActionButton { get; set; }
        #endregion

        #region Private Data

        private readonly TextBoxControl m_ConfirmedPasswordTB;
        private readonly DatePickerControl m_ExpirationDate;
        /// <summary>
        /// Not readonly because RefreshAccountInfo swaps in a newly built table and must keep this
        /// reference pointing at it.
        /// </summary>
        private Table m_infoHeaderTable;
        private readonly Label m_LoginsAfterExpirationLimit;
        private readonly Label m_dateExpireInfo;
        protected Panel m_MainPanel;
        private readonly TextBoxControl m_NewPasswordTB;
        private readonly Label m_PasswordMistakes;

        private readonly Button m_SaveButton;

        #endregion

        #region Constructors

        public SetNewPassword()
        {
            m_infoHeaderTable = new Table();
            m_NewPasswordTB = new TextBoxControl();
            m_ConfirmedPasswordTB = new TextBoxControl();
            m_SaveButton = new Button();
            m_SaveButton.Click += SaveButtonClick;
            
            // Style defaults are set before CreateMyChildControls, which copies LabelStyle and
            // ButtonStyle into CssClass while building; changing them later does not restyle cells
            // already built.
            LabelStyle = "CSS_Label";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";
            m_PasswordMistakes = new Label
            {Width = new Unit(100, UnitType.Percentage)};
            m_LoginsAfterExpirationLimit = new Label
            {Width = new Unit(100, UnitType.Percentage)};
            m_ExpirationDate = new DatePickerControl{DisplayMode = DatePickerDisplayModes.NormalDate};
            m_MainPanel = new Panel();
            m_dateExpireInfo = new Label();
            // Runs last because it adds the fields created above into the tree.
            CreateMyChildControls();
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Adds the header table first and the main panel second; the form rows follow in order:
        /// new password, confirmation, expiration picker, save button, account info title, current
        /// expiry, logins-after-expiration limit, password mistakes limit.
        /// </summary>
        private void CreateMyChildControls()
        {
            Controls.Add(m_infoHeaderTable);
            m_MainPanel.ID = "m_MainPanel";
            m_MainPanel.Width = new Unit(100, UnitType.Percentage);
            m_MainPanel.Style[HtmlTextWriterStyle.TextAlign] = "left";
            

            var mainTable = new Table
                {Width = new Unit(100, UnitType.Percentage)};
            mainTable.Style[HtmlTextWriterStyle.TextAlign] = "left";
            mainTable.CellSpacing = 2;
            mainTable.CellPadding = 2;
            var row = new TableRow();

            var cell = new TableCell {Width = new Unit(30, UnitType.Percentage)};
            cell.CssClass = "CSS_TextReq";
            var czl = new Label {Width = new Unit(100, UnitType.Percentage), Text = PolishResources.NewPassword + " *:"};
            cell.Controls.Add(czl);
            row.Cells.Add(cell);
            m_NewPasswordTB.ID = "m_NewPasswordTB";
            m_NewPasswordTB.Width = new Unit(100, UnitType.Percentage);
            m_NewPasswordTB.MaxLength = 128;
            m_NewPasswordTB.CssClass = "CSS_TextBox";
            // Password mode makes the browser mask the typed characters.
            m_NewPasswordTB.TextMode = TextBoxMode.Password;
            cell = new TableCell {Width = new Unit(70, UnitType.Percentage)};
            cell.CssClass = LabelStyle;
            cell.Controls.Add(m_NewPasswordTB);
            row.Cells.Add(cell);
            mainTable.Rows.Add(row);

            row = new TableRow();
            cell = new TableCell {Width = new Unit(30, UnitType.Percentage)};
            cell.CssClass = "CSS_TextReq";
            czl = new Label {Width = new Unit(100, UnitType.Percentage), Text = PolishResources.ConfirmPassword + " *:"};
            cell.Controls.Add(czl);
            row.Cells.Add(cell);

            m_ConfirmedPasswordTB.ID = "m_ConfirmedPasswordTB";
            m_ConfirmedPasswordTB.Width = new Unit(100, UnitType.Percentage);
            m_ConfirmedPasswordTB.MaxLength = 128;
            m_ConfirmedPasswordTB.CssClass = "CSS_TextBox";
            m_ConfirmedPasswordTB.TextMode = TextBoxMode.Password;
            cell = new TableCell {Width = new Unit(70, UnitType.Percentage)};
            cell.CssClass = LabelStyle;
            cell.Controls.Add(m_ConfirmedPasswordTB);
            row.Cells.Add(cell);
            mainTable.Rows.Add(row);

            row = new TableRow();
            cell = new TableCell {Width = new Unit(30, UnitType.Percentage)};
            cell.CssClass = "CSS_TextReq";
            czl = new Label {Width = new Unit(100, UnitType.Percentage), Text = PolishResources.ExpirationDate + " *:"};
            cell.Controls.Add(czl);
            row.Cells.Add(cell);

            m_ExpirationDate.ID = "m_ExpirationDate";
            m_ExpirationDate.Width = new Unit(100, UnitType.Percentage);
            m_ExpirationDate.Enabled = true;
            cell = new TableCell {Width = new Unit(70, UnitType.Percentage)};
            cell.CssClass = LabelStyle;
            cell.Controls.Add(m_ExpirationDate);
            row.Cells.Add(cell);
            mainTable.Rows.Add(row);

            row = new TableRow();
            // Spans both columns and aligns right, so the button sits under the input column.
            cell = new TableCell
            {
                Width = new Unit(100, UnitType.Percentage),
                ColumnSpan = 2, HorizontalAlign = HorizontalAlign.Right
            };
            m_SaveButton.ID = "m_SaveButton";
            m_SaveButton.Text = PolishResources.SavePassword;
            m_SaveButton.CssClass = ButtonStyle;
            cell.Controls.Add(m_SaveButton);
            row.Cells.Add(cell);
            mainTable.Rows.Add(row);

            row = new TableRow();
            cell = new TableCell {Width = new Unit(40, UnitType.Percentage)};
            cell.CssClass = "CSS_LabelTitle";
            czl = new Label {Width = new Unit(100, UnitType.Percentage), Text = PolishResources.AccountInfo};
            cell.Controls.Add(czl);
            row.Cells.Add(cell);
            mainTable.Rows.Add(row);

            row = new TableRow();
            cell = new TableCell {Width = new Unit(40, UnitType.Percentage)};
            cell.CssClass = LabelStyle;
            czl = new Label {Width = new Unit(100, UnitType.Percentage), Text = PolishResources.ExpirationDate + ":"};
            cell.Controls.Add(czl);
            row.Cells.Add(cell);

            m_dateExpireInfo.ID = "m_dateExpireInfo";
            m_dateExpireInfo.Width = new Unit(100, UnitType.Percentage);
            cell = new TableCell {Width = new Unit(60, UnitType.Percentage)};
            cell.CssClass = LabelStyle;
            cell.Controls.Add(m_dateExpireInfo);
            row.Cells.Add(cell);
            mainTable.Rows.Add(row);

            row = new TableRow();
            cell = new TableCell {Width = new Unit(40, UnitType.Percentage)};
            cell.CssClass = LabelStyle;
            czl = new Label
            {
                Width = new Unit(100, UnitType.Percentage),
                Text = PolishResources.LoginsAfterExpirationLimit + ":"
            };
            cell.Controls.Add(czl);
            row.Cells.Add(cell);

            cell = new TableCell {Width = new Unit(40, UnitType.Percentage)};
            cell.CssClass = LabelStyle;
            cell.Controls.Add(m_LoginsAfterExpirationLimit);
            row.Cells.Add(cell);
            mainTable.Rows.Add(row);

            row = new TableRow();
            cell = new TableCell {Width = new Unit(40, UnitType.Percentage)};
            cell.CssClass = LabelStyle;
            czl = new Label {Width = new Unit(100, UnitType.Percentage), Text = PolishResources.PasswordMistakes + ":"};
            cell.Controls.Add(czl);
            row.Cells.Add(cell);

            cell = new TableCell {Width = new Unit(40, UnitType.Percentage)};
            cell.CssClass = LabelStyle;
            cell.Controls.Add(m_PasswordMistakes);
            row.Cells.Add(cell);
            mainTable.Rows.Add(row);
            m_MainPanel.Controls.Add(mainTable);
            Controls.Add(m_MainPanel);
        }

        /// <summary>
        /// Runs after postback events such as the save click, so SaveData has already read the real
        /// password text before ClearPasswords overwrites it, and RefreshPassCredentials shows
        /// values stored by that save.
        /// </summary>
        protected override void OnPreRender(EventArgs a_e)
        {
            base.OnPreRender(a_e);
            ControlUtility.RegisterClientScript(this);
            ControlUtility.RegisterCss(this);
            SetEnableProperty();
            RefreshPassCredentials();
            RegisterEnterPressedEvent();
            ClearPasswords();
            // SetEnableProperty has just made the button visible when Editable is true; this check
            // must come after it for the hide to win.
            if (HiddenActionButton)
            {
                m_SaveButton.Visible = !HiddenActionButton;
            }
        }

        private bool ConfirmedPasswordCorrect()
        {
            // Exact, case-sensitive comparison; two empty boxes would match, but
            // RequiredFieldsFilled rejects those first.
            return m_NewPasswordTB.Text == m_ConfirmedPasswordTB.Text;
        }

        /// <summary>
        /// Replaces any entered text with a fixed mask before rendering; empty boxes stay empty.
        /// </summary>
        private void ClearPasswords()
        {
            if (!string.IsNullOrEmpty(m_ConfirmedPasswordTB.Text))
            {
                m_ConfirmedPasswordTB.Text = "******";
            }
            if (!string.IsNullOrEmpty(m_NewPasswordTB.Text))
            {
                m_NewPasswordTB.Text = "******";
            }
        }

        private void RefreshAccountInfo()
        {
            // Zero passes this check and is queried like any other id.
            if (AccountId < 0)
            {
                return;
            }
            var acc = AccountServiceLayer.GetAccountById(AccountId);
            // When no account is found the previous header stays on the page.
            if (acc == null)
            {
                return;
            }
            var leftCellData = new Dictionary<string, string>
            {
                {PolishResources.FirstName + ":", acc.FirstName},
                {PolishResources.Surname + ":", acc.Surname},
                {PolishResources.AccountLoginName + ":", acc.Name},
                {PolishResources.PrimaryId + ":", acc.PrimaryId}
            };
            // This replaces the header table in Controls, at the same position, with a new
            // table built from the account data.
            var newHeaderTable = InfoHeaderBuilder.GetHeaderTableNew(leftCellData);
            // The index is read before removal so the new table goes back into the same slot,
            // ahead of the main panel.
            var headerIndex = Controls.IndexOf(m_infoHeaderTable);
            Controls.Remove(m_infoHeaderTable);
            Controls.AddAt(headerIndex, newHeaderTable);
            // Keeps the field on the table now in Controls so the next refresh finds and replaces
            // it.
            m_infoHeaderTable = newHeaderTable;
        }

        private void RefreshControls()
        {
            RefreshAccountInfo();
            RefreshPassCredentials();
        }

        /// <summary>
        /// Fills the three read-only labels on every call. The date picker is set only on the first
        /// load, so a date the user chose is not overwritten on postback.
        /// </summary>
        private void RefreshPassCredentials()
        {
            if (AccountId < 0)
            {
                return;
            }
            var pass = PasswordAuthenticationServiceLayer.GetPasswordInfo(AccountId);
            if (pass == null)
            {
                return;
            }
            // Formatted with the current culture's short date pattern.
            m_dateExpireInfo.Text = pass.ExpirationDate.ToShortDateString();
            m_LoginsAfterExpirationLimit.Text = pass.LoginsAfterExpirationLimit.ToString();
            m_PasswordMistakes.Text = pass.MistakesLimit.ToString();
            if (!Page.IsPostBack)
            {
                m_ExpirationDate.SelectedDate = pass.ExpirationDate;
            }
        }
        private void RegisterEnterPressedEvent()
        {
            // Key code 13 is Enter. The script clicks the save button through its ClientID and
            // returns false to cancel the default form submit; other keys return true and type
            // normally.
            string script = @"javascript:if((event.which &&
                     event.which == 13) || (event.keyCode && event.keyCode ==
                     13)){" + m_SaveButton.ClientID + ".click();" + "return false;}else return true;";
            m_NewPasswordTB.Attributes.Add("onkeydown", script);
            m_ConfirmedPasswordTB.Attributes.Add("onkeydown", script);
        }

        #endregion

        #region Event Handlers
        private void SaveButtonClick(object a_sender, EventArgs a_e)
        {
            SaveData();
        }

        /// <summary>
        /// Public, so callers can run the same validation and save without the button. Required
        /// fields are checked first, then the match; each failure adds one error message and stops
        /// before the service is called.
        /// </summary>
        public void SaveData()
        {
            if (!RequiredFieldsFilled())
            {
                AddMessage(PolishResources.FillAllRequiredFields, VALIDATOR_TYPE.ERROR);
                return;
            }
            if (!ConfirmedPasswordCorrect())
            {
                AddMessage(PolishResources.NewPasswordAndConfirmedMismatch, VALIDATOR_TYPE.ERROR);
                return;
            }
            // Nested using blocks keep the handlers registered only while the service call runs.
            // Each registration is disposed when its block ends, including when the call throws.
            using (DomainEvents.Error.Register(() =>
                AddMessage(PolishResources.GrantPasswordError, VALIDATOR_TYPE.ERROR)))
            {
                using (DomainEvents.ActionSuccess.Register(SuccessSave))
                {
                    using (DomainEvents.PasswordIsNotValid.Register(() =>
                        AddMessage(PolishResources.InvalidPassword, VALIDATOR_TYPE.ERROR)))
                    {
                        using (DomainEvents.PasswordIsTooCommon.Register(() =>
                            AddMessage(PolishResources.PasswordIsTooCommon, VALIDATOR_TYPE.ERROR)))
                        {
                            using (DomainEvents.DateIsNotValid.Register(() =>
                                AddMessage(PolishResources.DateInvalid, VALIDATOR_TYPE.ERROR)))
                            {

                                // SelectedDate.Value cannot be null here because
                                // RequiredFieldsFilled rejected a missing date.
                                PasswordAuthenticationServiceLayer.AddPasswordAuthentication(AccountId,
                                    m_NewPasswordTB.Text, m_ExpirationDate.SelectedDate.Value);
                                // Relies on the ActionSuccess handler, SuccessSave, having run
                                // during the call above; if only an error event was raised, the
                                // flag stays false and no callback is made.
                                if (SaveIsSuccess)
                                {
                                    SaveNewUserPassword.Invoke(AccountId);
                                }
                            }
                        }
                    }
                }
            }
        }

        private bool RequiredFieldsFilled()
        {
            // All three inputs must be present; whitespace-only passwords count as filled.
            return !string.IsNullOrEmpty(m_NewPasswordTB.Text) && !string.IsNullOrEmpty(m_ConfirmedPasswordTB.Text)
                && m_ExpirationDate.SelectedDate != null; 
        }

        /// <summary>
        /// Adds the success message and sets the flag that SaveData checks right after the service
        /// call.
        /// </summary>
        private void SuccessSave()
        {
            AddMessage(PolishResources.GrantPasswordSuccess, VALIDATOR_TYPE.SUCCESS);
            SaveIsSuccess = true;
        }

        /// <summary>
        /// With Editable false it hides the button, disables the inputs and returns before changing
        /// the date bounds. With Editable true the picker allows one month before DateTimeApp.Now
        /// up to 18 months after it. AddMonths clamps the day, so from day 31 one month back lands
        /// on the last day of a shorter month.
        /// </summary>
        private void SetEnableProperty()
        {
            m_SaveButton.Visible = Editable;
            m_ExpirationDate.Enabled = Editable;
            m_ConfirmedPasswordTB.Enabled = Editable;
            m_NewPasswordTB.Enabled = Editable;
            if (!Editable)
            {
                return;
            }
            m_ExpirationDate.MinDate = DateTimeApp.Now.AddMonths(-1);
            m_ExpirationDate.MaxDate = DateTimeApp.Now.AddMonths(18);
        }

        #endregion
    }
}
