/*
 * Renders a form for one system account and saves it through the system account service layer. The
 * hosting control sets AccountId and Editable on every request. CreateChildControls builds a
 * four-column table of text boxes, OnInit wires the Save and activity buttons, and OnPreRender
 * reloads the account and applies the editable flag after any click handler has run. Saves and
 * activity changes report their outcome through DomainEvents handlers that are registered only
 * inside using blocks and turned into page messages with AddMessage. A newly created account's id
 * is handed to the SaveNewSystemAccount callback.
 */
#region Using Directives

using System;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using Account.ServiceLayer;
using Account.ServiceLayer.Interfaces;
using RentaRel.Framework.Web.Utility;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Account.Resources;
using RentaRel.Identity.Provider.WebControls.Common;
using System.Linq.Expressions;
using System.Web.UI.WebControls.WebParts;
using Account.ServiceLayer.Utils.CredentialsValidation;
using ValidationType = Account.ServiceLayer.Utils.CredentialsValidation.ValidationType;
using Account.ServiceLayer.Utils.CredentialsValidation.Abstract;
using RentaRel.Framework;
using RentaRel.Identity.Provider.WebControls.Utility;
using Vip.DomainModel.Events;

#endregion

namespace RentaRel.Identity.Provider.WebControls.Account
{
	/// <summary>
	/// Summary description for SystemAccountDetails.
	/// </summary>
	public class SystemAccountDetails : MessageControl
	{
		#region Member fields

		/// <summary>
		/// Invoked with the id of a newly created account so the host can keep it across postbacks.
		/// AccountId here is a plain auto-property, so only the host carries it from one request to
		/// the next.
		/// </summary>
		public Action<int> SaveNewSystemAccount;
		protected TextBoxControl m_AccLoginNameTB;
		protected TextBoxControl m_AccSystemNameTB;
		protected TextBoxControl m_AccContactFirstNameTB;
		protected TextBoxControl m_AccContactSurnameTB;
		protected TextBoxControl m_AccContactEmailTB;
		protected TextBoxControl m_AccContactPhoneNumberTB;
		protected Label m_IsActiveLab;
		protected Button m_SaveButton;
		protected Button m_activitySwitchButton;
		protected Panel m_EditPanel;
		/// <summary>
		/// Username rule set, obtained once at construction from CredentialsValidationFactory and
		/// applied to the login name before every save.
		/// </summary>
		private IRegexValidator m_usernameValidator;
		/// <summary>
		/// Message callbacks shared by several handlers; each is passed to a DomainEvents
		/// registration so that a service outcome becomes a page message.
		/// </summary>
		private readonly Action m_UpdateSuccess;
		private readonly Action m_InsertSuccess;
		private readonly Action m_Error;

		#endregion Member fields

		#region Constructors

		public SystemAccountDetails()
		{
			// set default styles 
			LabelStyle = "CSS_Label";
			ButtonStyle = "CSS_Button";
			TextBoxStyle = "CSS_TextBox";
			CheckBoxStyle = "CSS_CheckBox";
			m_AccLoginNameTB = new TextBoxControl();
			m_AccSystemNameTB = new TextBoxControl();
			m_AccContactFirstNameTB = new TextBoxControl();
			m_AccContactSurnameTB = new TextBoxControl();
			m_AccContactEmailTB = new TextBoxControl();
			m_AccContactPhoneNumberTB = new TextBoxControl();
			m_IsActiveLab = new Label();
			m_EditPanel = new Panel();
			m_activitySwitchButton = new Button();
			m_SaveButton = new Button();

			// Generic error message used both for failed lookups in FillControls and for failed
			// saves in SaveButtonClick.
			m_Error = () =>
									 {

										 this.AddMessage(PolishResources.ErrorOccuredMsg, VALIDATOR_TYPE.ERROR);
									 };

			// The insert and update success messages differ only in the resource text; both append
			// a full stop.
			m_InsertSuccess = () =>
			                  	{

			                  		this.AddMessage(PolishResources.SaveNewAccountSuccess + ".", VALIDATOR_TYPE.INFO);
			                  	};
			m_UpdateSuccess = () =>
			                  	{

			                  		this.AddMessage(PolishResources.UpdateAccountSuccess + ".", VALIDATOR_TYPE.INFO);
			                  	};

		    m_usernameValidator = ObjectBuilder.GetInstance<CredentialsValidationFactory>().GetInstance(ValidationType.Username);
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// The system account Id to use.
		/// </summary>
		public Int32 AccountId { get; set; }

		/// <summary>
		/// Gets the system accounts service layer
		/// </summary>
		/// <value>The acc service.</value>
		private static ISystemAccountServiceLayer AccService
		{
			// Asks ObjectBuilder on every access; this control caches nothing.
			get { return ObjectBuilder.GetInstance<ISystemAccountServiceLayer>(); }
		}

		/// <summary>
		/// Setup the css style for the manager control buttons.
		/// </summary>
		public string ButtonStyle { get; set; }

		/// <summary>
		/// If set to true the user can edit the system account details.
		/// </summary>
		public Boolean Editable { get; set; }

		/// <summary>
		/// Setup the css style for the system account name and value labels.
		/// </summary>
		public string LabelStyle { get; set; }

		/// <summary>
		/// Setup the css style for the form input controls.
		/// </summary>
		public string TextBoxStyle { get; set; }

		/// <summary>
		/// Sets the CSS style of the checkbox control.
		/// </summary>
		/// <value>The check box style.</value>
		public string CheckBoxStyle { get; set; }

		#endregion Properties

		#region Protected member methods

		/// <summary>
		/// Builds rows of four cells sized 15/35/15/35 percent: label, input, label, input. These
		/// are followed by a full-width contact heading, an activity status row and a right-aligned
		/// button row, all inside m_EditPanel. The control IDs are fixed so that posted values map
		/// back to the same text boxes on postback.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// EditPanel
			m_EditPanel.ID = "m_EditPanel";
			m_EditPanel.Width = new Unit(100, UnitType.Percentage);
			m_EditPanel.Style[HtmlTextWriterStyle.TextAlign] = "left";
			Table layoutTab = new Table();
			layoutTab.Width = new Unit(100, UnitType.Percentage);
			layoutTab.Style[HtmlTextWriterStyle.TextAlign] = "left";
			layoutTab.Width = new Unit(100, UnitType.Percentage);
			layoutTab.CellSpacing = 2;
			layoutTab.CellPadding = 2;
			TableRow tabRow;
			TableCell tabCell;
			Label lab;

			tabRow = new TableRow();

			//Systemname
			tabCell = new TableCell();
			// CSS_TextReq and the trailing asterisk mark the two fields AllRequiredFieldFilled
			// requires: system name and login name.
			tabCell.CssClass = "CSS_TextReq";
			tabCell.Width = new Unit(15, UnitType.Percentage);
			lab = new Label();
			lab.Width = new Unit(100, UnitType.Percentage);
			lab.Text = PolishResources.SystemName + " *:";
			tabCell.Controls.Add(lab);
			tabRow.Cells.Add(tabCell);

			m_AccSystemNameTB.ID = "m_AccSystemNameTB";
			m_AccSystemNameTB.Width = new Unit(98, UnitType.Percentage);
			// MaxLength caps are 30 for system, login and first name, 20 for surname, and 50 for
			// email and phone.
			m_AccSystemNameTB.MaxLength = 30;

			tabCell = new TableCell();
			tabCell.CssClass = LabelStyle;
			tabCell.Width = new Unit(35, UnitType.Percentage);
			tabCell.Controls.Add(m_AccSystemNameTB);
			tabRow.Cells.Add(tabCell);

			// Account name (login name)
			tabCell = new TableCell();
			tabCell.CssClass = "CSS_TextReq";
			tabCell.Width = new Unit(15, UnitType.Percentage);
			lab = new Label();
			lab.Width = new Unit(100, UnitType.Percentage);
			lab.Text = PolishResources.AccountLoginName + " *:";
			tabCell.Controls.Add(lab);
			tabRow.Cells.Add(tabCell);

			m_AccLoginNameTB.ID = "m_AccLoginNameTB";
			m_AccLoginNameTB.Width = new Unit(98, UnitType.Percentage);
			m_AccLoginNameTB.MaxLength = 30;

			tabCell = new TableCell();
			tabCell.CssClass = LabelStyle;
			tabCell.Width = new Unit(35, UnitType.Percentage);
			tabCell.Controls.Add(m_AccLoginNameTB);
			tabRow.Cells.Add(tabCell);

			layoutTab.Rows.Add(tabRow);

			// Setup contact
			tabRow = new TableRow();
			tabCell = new TableCell();
			// Spans all four columns so the contact heading sits above both name columns.
			tabCell.ColumnSpan = 4;
			tabCell.Width = new Unit(98, UnitType.Percentage);
			tabCell.HorizontalAlign = HorizontalAlign.Left;
			lab = new Label();
			lab.Width = new Unit(98, UnitType.Percentage);
			lab.Text = PolishResources.ContactPersonData;
			lab.CssClass = "CSS_LabelTitle";
			tabCell.Controls.Add(lab);
			tabRow.Cells.Add(tabCell);
			layoutTab.Rows.Add(tabRow);

			// Firstname and SurName on one Row
			tabRow = new TableRow();

			//Contact first name
			tabCell = new TableCell();
			tabCell.CssClass = LabelStyle;
			tabCell.Width = new Unit(15, UnitType.Percentage);
			lab = new Label();
			lab.Width = new Unit(100, UnitType.Percentage);
			lab.Text = PolishResources.FirstName + ":";
			tabCell.Controls.Add(lab);
			tabRow.Cells.Add(tabCell);

			m_AccContactFirstNameTB.ID = "m_AccContactFirstNameTB";
			m_AccContactFirstNameTB.Width = new Unit(98, UnitType.Percentage);
			m_AccContactFirstNameTB.MaxLength = 30;

			tabCell = new TableCell();
			tabCell.CssClass = LabelStyle;
			tabCell.Width = new Unit(35, UnitType.Percentage);
			tabCell.Controls.Add(m_AccContactFirstNameTB);
			tabRow.Cells.Add(tabCell);

			// Contact surname
			tabCell = new TableCell();
			tabCell.CssClass = LabelStyle;
			lab = new Label();
			lab.Width = new Unit(100, UnitType.Percentage);
			lab.Text = PolishResources.Surname + ":";
			tabCell.Controls.Add(lab);
			tabRow.Cells.Add(tabCell);

			m_AccContactSurnameTB.ID = "m_AccContactSurnameTB";
			m_AccContactSurnameTB.Width = new Unit(98, UnitType.Percentage);
			m_AccContactSurnameTB.MaxLength = 20;

			tabCell = new TableCell();
			tabCell.CssClass = LabelStyle;
			tabCell.Controls.Add(m_AccContactSurnameTB);
			tabRow.Cells.Add(tabCell);
			layoutTab.Rows.Add(tabRow);

			// Email and PhoneNumber on one row
			tabRow = new TableRow();

			//Email 
			tabCell = new TableCell();
			tabCell.CssClass = LabelStyle;
			lab = new Label();
			lab.Width = new Unit(100, UnitType.Percentage);
			lab.Text = PolishResources.Email + ":";
			tabCell.Controls.Add(lab);
			tabRow.Cells.Add(tabCell);

			m_AccContactEmailTB.ID = "m_AccContactEmailTB";
			m_AccContactEmailTB.Width = new Unit(98, UnitType.Percentage);
			// Only the email and phone boxes get TextBoxStyle directly; the other inputs sit in
			// cells styled with LabelStyle.
			m_AccContactEmailTB.CssClass = TextBoxStyle;
			m_AccContactEmailTB.MaxLength = 50;

			tabCell = new TableCell();
			tabCell.CssClass = LabelStyle;
			tabCell.Controls.Add(m_AccContactEmailTB);
			tabRow.Cells.Add(tabCell);

			//  Contact phone number
			tabCell = new TableCell();
			tabCell.CssClass = LabelStyle;
			lab = new Label();
			lab.Width = new Unit(100, UnitType.Percentage);
			lab.Text = PolishResources.PhoneNumber + ":";
			tabCell.Controls.Add(lab);
			tabRow.Cells.Add(tabCell);

			m_AccContactPhoneNumberTB.ID = "m_AccContactPhoneNumberTB";
			m_AccContactPhoneNumberTB.Width = new Unit(98, UnitType.Percentage);
			m_AccContactPhoneNumberTB.CssClass = TextBoxStyle;
			m_AccContactPhoneNumberTB.MaxLength = 50;

			tabCell = new TableCell();
			tabCell.CssClass = LabelStyle;
			tabCell.Controls.Add(m_AccContactPhoneNumberTB);
			tabRow.Cells.Add(tabCell);

			layoutTab.Rows.Add(tabRow);

			tabRow = new TableRow();

			//IsActive label
			tabCell = new TableCell();
			tabCell.ColumnSpan = 2;

			lab = new Label();
			lab.CssClass = "CSS_BlueText";
			lab.Text = PolishResources.Activity + ": ";

			tabCell.Controls.Add(lab);

			// m_IsActiveLab receives Yes or No from FillControls, and ToggleActivityStatusClick
			// reads that text to decide which way to switch.
			tabCell.Controls.Add(m_IsActiveLab);

			tabRow.Cells.Add(tabCell);

			layoutTab.Rows.Add(tabRow);

			tabRow = new TableRow();

			// Button 
			tabCell = new TableCell();
			tabCell.Width = new Unit(100, UnitType.Percentage);
			tabCell.ColumnSpan = 4;
			tabCell.HorizontalAlign = HorizontalAlign.Right;

			// The caption is set in FillControls rather than here because it depends on the loaded
			// account's state.
			m_activitySwitchButton.ID = "m_activitySwitchButton";
			m_activitySwitchButton.CssClass = ButtonStyle;

			m_SaveButton.ID = "m_SaveButton";
			m_SaveButton.Text = PolishResources.Save;
			m_SaveButton.Visible = true;
			m_SaveButton.CssClass = ButtonStyle;
			tabCell.Controls.Add(m_activitySwitchButton);
			tabCell.Controls.Add(m_SaveButton);

			tabRow.Cells.Add(tabCell);

			layoutTab.Rows.Add(tabRow);
			m_EditPanel.Controls.Add(layoutTab);
			Controls.Add(m_EditPanel);
		}

		#endregion Protected member methods

		#region Overwritten Web Control methods

		/// <summary>
		/// Attaches the button click handlers.
		/// </summary>
		/// <param name="e"> </param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Handlers are attached in OnInit so ASP.NET can raise the clicks during postback
			// event processing, which happens after Load and before PreRender.
			m_activitySwitchButton.Click += ToggleActivityStatusClick;
			m_SaveButton.Click += SaveButtonClick;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			ControlUtility.RegisterClientScript(this);
			ControlUtility.RegisterCss(this);

			// Runs after any click handler, so the form shows the data the service returns after a
			// save or status change. SetEnableProperty follows, so the Editable flag set by the
			// host decides visibility and enabling last.
			FillControls();
			SetEnableProperty();
		}

		#endregion Overwritten Web Control methods

		#region Private member methods

		private void FillControls()
		{
			// Defaults to No before any check, so a new account (negative id) or an id the service
			// does not return is shown as inactive.
			m_IsActiveLab.Text = PolishResources.No;
			m_IsActiveLab.CssClass = "CSS_NO";
			// A negative id, such as the host's default of -1, means there is no account yet. The
			// toggle is hidden and the boxes keep whatever was posted.
			if (AccountId < 0)
			{
				m_activitySwitchButton.Visible = false;
				return;
			}
            // The registration lasts only for this using block, so m_Error is wired just around
            // this lookup.
            using (DomainEvents.SearchError.Register(m_Error))
            {
                SystemAccountDT account = AccService.GetAccountById(AccountId);
                if (account == null)
                {
                    // When no account comes back, the inputs keep their posted values and the
                    // status stays No.
                    return;
                }

                // Stored values replace whatever was posted; each passes through TextHtmlEncoder
                // before being put into its box.
                m_AccLoginNameTB.Text = TextHtmlEncoder.HtmlEncodeForTextBox(account.Name);
                m_AccSystemNameTB.Text = TextHtmlEncoder.HtmlEncodeForTextBox(account.SystemName);
                m_AccContactFirstNameTB.Text = TextHtmlEncoder.HtmlEncodeForTextBox(account.ContactFirstName);
                m_AccContactSurnameTB.Text = TextHtmlEncoder.HtmlEncodeForTextBox(account.ContactSurname);
                m_AccContactEmailTB.Text = TextHtmlEncoder.HtmlEncodeForTextBox(account.ContactEmail);
                m_AccContactPhoneNumberTB.Text = TextHtmlEncoder.HtmlEncodeForTextBox(account.ContactPhoneNumber);

                // The caption names the opposite action: an active account offers Deactivate and
                // an inactive one offers Activate.
                m_activitySwitchButton.Visible = true;
                //Set button values
                m_activitySwitchButton.Text = account.IsActive ? PolishResources.Deactivate : PolishResources.Activate;
                if (account.IsActive)
                {
                    m_IsActiveLab.Text = PolishResources.Yes;
                    m_IsActiveLab.CssClass = "CSS_YES";
                }
            }
		}

		/// <summary>
		/// With Editable false the Save button is hidden, and every input and the activity button
		/// are disabled; the activity button can still be visible.
		/// </summary>
		private void SetEnableProperty()
		{
			m_SaveButton.Visible = Editable;
			m_AccLoginNameTB.Enabled = Editable;
			m_AccSystemNameTB.Enabled = Editable;
			m_AccContactFirstNameTB.Enabled = Editable;
			m_AccContactSurnameTB.Enabled = Editable;
			m_AccContactEmailTB.Enabled = Editable;
			m_AccContactPhoneNumberTB.Enabled = Editable;
			m_activitySwitchButton.Enabled = Editable;
		}

		/// <summary>
		/// 	Handles the Click event of the m_SaveButton control.
		/// </summary>
		/// <param name="a_sender"> The source of the event. </param>
		/// <param name="a_e"> The <see cref="EventArgs" /> instance containing the event data. </param>
		private void SaveButtonClick(object a_sender, EventArgs a_e)
		{
			// Checks run in order: required fields first, then the username rule. The first
			// failure adds one error message, and nothing reaches the service.
			if (!AllRequiredFieldFilled())
			{
				AddMessage(PolishResources.FillAllRequiredFields + ".", VALIDATOR_TYPE.ERROR);
				return;
			}

		    // Only the login name goes through m_usernameValidator; the other fields are at most
		    // checked for emptiness.
		    if (!m_usernameValidator.Validate(m_AccLoginNameTB.Text).IsValid)
		    {
                AddMessage(PolishResources.InvalidUsername, VALIDATOR_TYPE.ERROR);
                return;
		    }

		    // The error and duplicate handlers stay registered around both the update and the
		    // create call, so either path can report a duplicate login name or system name.
		    using (DomainEvents.Error.Register(m_Error))
            using (DomainEvents.AccountNameDuplicate.Register(() =>
                                                          {
                                                              AddMessage(
                                                                  PolishResources.AccountLoginNameDuplicate,
                                                                  VALIDATOR_TYPE.ERROR);
                                                          }))
            using (DomainEvents.SystemNameDuplicate.Register(() =>
                                                            {
                                                                AddMessage(
                                                                    PolishResources.AccountSystemNameDuplicate,
                                                                    VALIDATOR_TYPE.ERROR);
                                                            }))
			{

				// Only ids above 0 update an existing account. Zero or the host's default -1 takes
				// the create path.
				if (AccountId > 0)
				{
					
						using (DomainEvents.ActionSuccess.Register(m_UpdateSuccess))
						{
							AccService.UpdateAccount(AccountId, m_AccLoginNameTB.Text, m_AccSystemNameTB.Text,
													 m_AccContactFirstNameTB.Text, m_AccContactSurnameTB.Text,
													 m_AccContactEmailTB.Text, m_AccContactPhoneNumberTB.Text);
						}
				    
					// Returning here keeps the update from falling through into the create branch.
					return;
				}
				using (DomainEvents.ActionSuccess.Register(m_InsertSuccess))
				{
					//newly created account's Id
					SystemAccountDT asa = AccService.CreateNewAccount(m_AccLoginNameTB.Text, m_AccSystemNameTB.Text,
																	  m_AccContactFirstNameTB.Text, m_AccContactSurnameTB.Text,
																	  m_AccContactEmailTB.Text, m_AccContactPhoneNumberTB.Text);
					// With a null result no callback is raised and AccountId stays unchanged.
					if (asa != null)
					{
						// The host is told first so it can persist the id. Setting AccountId
						// afterwards lets FillControls load and show the new account in the same
						// response.
						SaveNewSystemAccount(asa.Id);
						AccountId = asa.Id;
					}
				}
			}
		}

		/// <summary>
		/// Checks if all required Account text boxes are filled.
		/// </summary>
		/// <returns>true if all required textboxes are filled else false.</returns>
		private Boolean AllRequiredFieldFilled()
		{
			// if Login Name is empty
			if (String.IsNullOrEmpty(m_AccLoginNameTB.Text))
			{
				// IsNullOrEmpty does not trim, so a value made only of spaces counts as filled.
				return false;
			}
			// if system name is empty
			if (String.IsNullOrEmpty(m_AccSystemNameTB.Text))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Handles the Click event of the ToggleActivityButton control.
		/// </summary>
		/// <param name="sender"> The source of the event. </param>
		/// <param name="e"> The <see cref="EventArgs" /> instance containing the event data. </param>
		private void ToggleActivityStatusClick(Object sender, EventArgs e)
		{
			//if account is active
			if (m_IsActiveLab.Text.Equals(PolishResources.Yes))
			{
                // The label still holds the status from the previous render, restored from view
                // state, because FillControls runs only later at PreRender; the switch is
                // therefore relative to what the user saw. Each branch registers its own success
                // and error messages for its single service call.
                using (DomainEvents.ActionSuccess.Register(() =>
				                                           	{
				                                           		AddMessage(PolishResources.DeactivatingAccountSuccess, VALIDATOR_TYPE.INFO);
															}))
                using (DomainEvents.Error.Register(() =>
				                                   	{
				                                   		AddMessage(PolishResources.DeactivatingAccountError, VALIDATOR_TYPE.ERROR);
				                                   	}))
				{
					AccService.DeactivateAccount(AccountId);
				}
			}
			else //if it is not active
			{
				using (DomainEvents.ActionSuccess.Register(() =>
				                                           	{
                                                                AddMessage(PolishResources.ActivatingAccountSuccess, VALIDATOR_TYPE.INFO);
				                                           	}))
				using (DomainEvents.Error.Register(() =>
				                                   	{
                                                        AddMessage(PolishResources.ActivatingAccountError, VALIDATOR_TYPE.ERROR);
				                                   	}))
				{
					// PreRender reloads the account afterwards, so the label and button caption
					// show whatever state the service reports after this call.
					AccService.ActivateAccount(AccountId);
				}
			}
		}

		#endregion Private member methods
	}
}
