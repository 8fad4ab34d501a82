/*
 * Shows one account as a set of tabs (personal data, application data, new password and an
 * optional attributes tab) with Return and Save buttons below them. On the first request, the
 * account id and the editable flag are read from the navigation parameters. They are then kept in
 * ViewState and copied into the child controls on every load. Save is delegated to the details
 * control. That control calls back through events, and when a new account is created its id is
 * stored here. Until the id is positive, only the personal data tab stays usable.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using RentaRel.Framework.Web.Core.Navigation;
using Vip.DomainModel.Account;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration;
using RentaRel.Identity.Provider.WebControls.Account.Resources;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Attribute.AttributeConfiguration;

namespace RentaRel.Identity.Provider.WebControls.Account
{
    [ToolboxData("<{0}:UserAccountEdit runat=server></{0}:UserAccountEdit>")]
    public class UserAccountEdit : ClaimDrivenControl
    {
        /// <summary>
        /// The child controls are built here rather than in CreateChildControls, so OnInit can
        /// attach their events whenever it runs. The four style properties get default CSS class
        /// names that a page may override.
        /// </summary>
        public UserAccountEdit()
            : base()
        {
            m_accDetailsTab = new TabControl();
            m_accDetalisCtrl = new UserAccountDetails();
            m_accountApplicationsCtrl = new AccountApplications();
            m_setNewPassCtrl = new LoginPasswordControls.SetNewPassword();
            m_returnButton = new Button();
            m_saveButton = new Button();
            LabelStyle = @"CSS_Label";
            ButtonStyle = @"CSS_Button";
            TextBoxStyle = @"CSS_TextBox";
            CheckBoxStyle = @"CSS_CheckBox";
        }

        private readonly TabControl m_accDetailsTab;
        private readonly UserAccountDetails m_accDetalisCtrl;
        private readonly AccountApplications m_accountApplicationsCtrl;
        private readonly LoginPasswordControls.SetNewPassword m_setNewPassCtrl;

        private readonly TabControlItem m_appData = new TabControlItem();
        private readonly TabControlItem m_setNewPassword = new TabControlItem();
        private readonly TabControlItem m_userData = new TabControlItem();

        private readonly Button m_returnButton;
        private readonly Button m_saveButton;

        #region Controls

        /// <summary>
        /// This stays null when the loader returns nothing, so every use below checks for null
        /// first.
        /// </summary>
        private IAttributeControl m_attributeControl;

        #endregion Controls

        public string LabelStyle { get; set; }

        public string ButtonStyle { get; set; }

        public string TextBoxStyle { get; set; }

        public string CheckBoxStyle { get; set; }

        /// <summary>
        /// Returns -1 until a value is stored. Keeping the id in ViewState lets it survive
        /// postbacks, including an id assigned after a new account is saved.
        /// </summary>
        public int AccountId
        {
            get
            {
                if (ViewState["AccountId"] != null)
                {
                    return (int)ViewState["AccountId"];
                }
                return -1;
            }
            set { ViewState["AccountId"] = value; }
        }

        public bool Editable
        {
            // False unless true was explicitly stored.
            get { return ViewState["Editable"] != null && (bool)ViewState["Editable"]; }
            set { ViewState["Editable"] = value; }
        }

        public override void InitControl(QueryArgNavigation a_NavigationArg)
        {
            base.InitControl(a_NavigationArg);
            // On a postback the values come from ViewState, so the navigation parameters are only
            // read on the first request.
            if (Page.IsPostBack)
            {
                return;
            }
            bool editable;
            // A missing or unparsable value leaves editable false. int.TryParse sets id to 0 on
            // failure, overwriting the -1, so a missing Id becomes 0. Both 0 and -1 fail the later
            // AccountId > 0 checks.
            bool.TryParse(a_NavigationArg.Params["Editable"], out editable);
            int id = -1;
            int.TryParse(a_NavigationArg.Params["Id"], out id);
            AccountId = id;
            Editable = editable;
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Fixed IDs keep the control hierarchy the same across requests, so posted data and
            // button clicks map back to these controls.
            m_accDetailsTab.ID = @"m_accDetailsTab";

            Table table = new Table
                          {
                              Width = new Unit(100, UnitType.Percentage),
                              Style =
                              {
                                  [HtmlTextWriterStyle.TextAlign]
                                      =
                                      "left"
                              },
                              CellSpacing = 2,
                              CellPadding = 2
                          };

            TableRow tableRow = new TableRow();
            TableCell tableCell = new TableCell { Width = new Unit(100, UnitType.Percentage) };

            m_userData.Title = PolishResources.PersonalData;
            m_userData.Controls.Add(m_accDetalisCtrl);
            m_accDetailsTab.Controls.Add(m_userData);

            m_appData.Title = PolishResources.ApplicationData;
            m_appData.Controls.Add(m_accountApplicationsCtrl);
            m_accDetailsTab.Controls.Add(m_appData);

            m_setNewPassword.Title = PolishResources.SetNewPassword;
            m_setNewPassword.Controls.Add(m_setNewPassCtrl);
            m_accDetailsTab.Controls.Add(m_setNewPassword);

            // The attributes tab is shown only when the loaded object is also a Control. Otherwise
            // the object still receives ObjectId and Save calls but adds no UI.
            m_attributeControl = AttributeControlLoader.LoadAttributeControl();
            if (m_attributeControl != null)
            {
                // Its own save button is hidden because the shared Save button below saves the
                // attributes.
                m_attributeControl.IsSaveButtonVisible = false;
                m_attributeControl.ObjectType = AttributeControlConfig.GetGuid(typeof(Vip.DomainModel.Account.Account));
                var con = m_attributeControl as Control;
                if (con != null)
                {
                    var ab = new TabControlItem();
                    ab.Title = PolishResources.Attributes;
                    ab.Controls.Add(con);
                    m_accDetailsTab.Controls.Add(ab);
                }
            }

            tableCell.Controls.Add(m_accDetailsTab);
            tableRow.Cells.Add(tableCell);
            table.Rows.Add(tableRow);
            tableRow = new TableRow();
            tableCell = new TableCell { Width = new Unit(100, UnitType.Percentage), HorizontalAlign = HorizontalAlign.Right };
            m_returnButton.ID = @"m_returnButton";
            m_returnButton.Text = PolishResources.Return;
            m_returnButton.CssClass = ButtonStyle;
            tableCell.Controls.Add(m_returnButton);

            m_saveButton.ID = @"m_saveButton";
            m_saveButton.Text = PolishResources.Save;
            m_saveButton.CssClass = ButtonStyle;
            tableCell.Controls.Add(m_saveButton);
            tableRow.Cells.Add(tableCell);
            table.Rows.Add(tableRow);

            Controls.Add(table);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Handlers are attached during init so they are in place before postback events are
            // raised.
            m_returnButton.Click += ReturnButtonClick;
            m_saveButton.Click += SaveButtonClick;

            m_accDetalisCtrl.SaveNewUserAccount += SaveNewUserAccount;
            m_accDetalisCtrl.SaveExistUserAccount += SaveExistUserAccount;
            m_accDetalisCtrl.ValidateAttributesForUser += ValidateAttributesForUser;
            m_setNewPassCtrl.SaveNewUserPassword += SaveNewUserPassword;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // This runs on every load, so after a postback the children see the id restored from
            // ViewState, or the one set when a new account was saved.
            m_accDetalisCtrl.AccountId = AccountId;
            m_setNewPassCtrl.AccountId = AccountId;
            m_accountApplicationsCtrl.AccountId = AccountId;

            if (m_attributeControl != null)
            {
                m_attributeControl.ObjectId = AccountId;
            }

            m_accDetalisCtrl.Editable = Editable;

            m_accountApplicationsCtrl.Editable = Editable;
            m_setNewPassCtrl.Editable = Editable;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Application data, password and their tabs are disabled until the account has a
            // positive id. For example, opening with Id missing gives 0, so only personal data can
            // be edited until the first save assigns an id.
            m_accountApplicationsCtrl.Enabled = m_setNewPassCtrl.Enabled = m_appData.Enabled = m_setNewPassword.Enabled = AccountId > 0;
            // The application data tab's client ID is registered so its Visible property is driven
            // by the given claim restriction expression.
            ClaimDrivenModifier.AddControlToModify(m_appData.ClientID, "Visible", new ClaimsConfiguration.Expression.ClaimsDrivenModifierExpression("VIP_APP_LCL_EDT", ClaimsConfiguration.Expression.ExpressionType.ClaimAppRestriction));
        }

        private void ReturnButtonClick(object a_sender, EventArgs a_e)
        {
            // Goes back one navigation step with empty arguments.
            MovePrev(new QueryArgNavigation());
        }

        private void SaveButtonClick(object a_sender, EventArgs a_e)
        {
            // Attributes are saved only for a positive id. If SaveNewUserAccount is raised while
            // SaveData runs, the new id is already stored when this check is made.
            m_accDetalisCtrl.SaveData();
            if (m_attributeControl != null && AccountId > 0)
            {
                m_attributeControl.ObjectId = AccountId;
                m_attributeControl.Save();
            }
        }

        /// <summary>
        /// Storing the new id in ViewState makes later requests treat the account as existing and
        /// enables the other tabs.
        /// </summary>
        private void SaveNewUserAccount(int a_id)
        {
            AccountId = a_id;
        }

        private void SaveExistUserAccount(int a_id)
        {
        }

        /// <summary>
        /// The details control calls this before saving. It returns true when there is no attribute
        /// control, or when it is not a Control, so saving is not blocked in those cases.
        /// </summary>
        private bool ValidateAttributesForUser()
        {
            if (m_attributeControl != null)
            {
                m_attributeControl.ObjectType = AttributeControlConfig.GetGuid(typeof(Vip.DomainModel.Account.Account));
                if (m_attributeControl is System.Web.UI.Control)
                {
                    return m_attributeControl.Validation();
                }
            }
            return true;
        }

        private void SaveNewUserPassword(int a_id)
        {
        }
    }
}
