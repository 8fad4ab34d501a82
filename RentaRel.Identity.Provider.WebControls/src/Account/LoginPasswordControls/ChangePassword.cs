/*
 * Renders a self-service password change form for the signed-in user, with a header of their
 * account details and their current password limits. The current account is looked up again
 * through the user account service each time the Account property is read. CreateChildControls
 * builds the layout once, and OnPreRender refreshes the labels and masks the typed passwords on
 * every request. The save button compares the new and confirmed passwords and then calls the
 * password services inside scoped domain-event handlers, which turn each outcome into a message.
 * Navigation events are only passed on to subscribers.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI;
using Account.ServiceLayer;
using RentaRel.Framework;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Account.Resources;
using RentaRel.Identity.Provider.WebControls.Account.Utils;
using RentaRel.Identity.Provider.WebControls.Common;
using System.Security.Permissions;
using Vip.DomainModel.Events;
using RentaRel.Framework.Web.Utility;
using RentaRel.Identity.Provider.WebControls.Account.LoginPasswordControls;
using RentaRel.Identity.Provider.WebControls.Account.Utils;
using Account.ServiceLayer.Interfaces;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;

[assembly: RentaRel.Framework.Web.Navigation.QueryNavigator.NavigateClass(typeof(RentaRel.Identity.Provider.WebControls.Account.LoginPasswordControls.ChangePassword))]
namespace RentaRel.Identity.Provider.WebControls.Account.LoginPasswordControls
{
	/// <summary>
	/// Navigable message control. Its outcome messages are added through AddMessage from the base
	/// class, with a VALIDATOR_TYPE of ERROR or MSG.
	/// </summary>
	public class ChangePassword : NavigableMessageControl
	{
		#region Private Variables

		/// <summary>
		/// Holds the last result of the Account getter and is overwritten on every read, so it is
		/// not a lasting cache.
		/// </summary>
		private UserAccountDT m_account;
		private readonly TextBoxControl m_ConfirmedPasswordTB;
		private readonly Label m_expirationDateLbl;
		/// <summary>
		/// Not readonly, because RefreshAccountInfo replaces it with a freshly built header table.
		/// </summary>
		private Table m_infoHeaderTable;
		private readonly Label m_LoginsAfterExpirationLimit;
		protected Panel m_MainPanel;
		private readonly TextBoxControl m_NewPasswordTB;
		private readonly TextBoxControl m_OldPasswordTB;
		private readonly Label m_PasswordMistakes;
		private readonly Button m_SaveButton;

		#endregion //Private Variables


		#region Constructor

		/// <summary>
		/// Creates the child controls and wires the click handler in the constructor, so the fields
		/// exist and the handler is attached before CreateChildControls runs.
		/// </summary>
		public ChangePassword()
		{
			m_infoHeaderTable = new Table();
			m_NewPasswordTB = new TextBoxControl();
			m_OldPasswordTB = new TextBoxControl();
			m_ConfirmedPasswordTB=new TextBoxControl();
			m_SaveButton = new Button();
			m_SaveButton.Click += SaveButtonClick;
			// Default CSS class names. CreateChildControls reads them, so any change must be made
			// before the child controls are built.
			LabelStyle = "CSS_Label";
			ButtonStyle = "CSS_Button";
			TextBoxStyle = "CSS_TextBox";

			m_PasswordMistakes = new Label
			{
				Width = new Unit(100, UnitType.Percentage)
			};
			m_LoginsAfterExpirationLimit = new Label
			{
				Width = new Unit(100, UnitType.Percentage)
			};

			m_expirationDateLbl = new Label();
			m_MainPanel = new Panel();

		}

		#endregion //Constructor


		#region Properties

		/// <summary>
		/// Returns null when the current user is not a UserInfo. Otherwise it looks the account up
		/// by name on every access, so each read of Account in this class is a separate service
		/// call.
		/// </summary>
		public UserAccountDT Account
		{
			get
			{
				var currentUser = AuthorizationProviderFactory.CurrentUser as UserInfo;
				if (currentUser == null)
				{
					return null;
				}
				var account = AccountServiceLayer.GetAccountByName(currentUser.AccountInfo.Name);

				m_account = account;
				return m_account;
			}
		}

		/// <summary>
		/// The service properties resolve a fresh instance through ObjectBuilder on each access and
		/// keep no reference.
		/// </summary>
		private static IUserAccountServiceLayer AccountServiceLayer
		{
			get { return ObjectBuilder.GetInstance<IUserAccountServiceLayer>(); }
		}

		public string ButtonStyle { get; set; }

		public string LabelStyle { get; set; }

		private static IPasswordAuthenticationServiceLayer PasswordAuthenticationServiceLayer
		{
			get { return ObjectBuilder.GetInstance<IPasswordAuthenticationServiceLayer>(); }
		}

		private static IPasswordHistoryServiceLayer PasswordHistoryServiceLayer
		{
			get { return ObjectBuilder.GetInstance<IPasswordHistoryServiceLayer>(); }
		}

		public string TextBoxStyle { get; set; }

		#endregion //Properties


		#region Control Events

		/// <summary>
		/// Calls RefreshAccountInfo before adding m_infoHeaderTable to the panel, so the panel gets
		/// the newly built account header. Each form row pairs a 40% label cell with a 60% input
		/// cell.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			RefreshAccountInfo();

			m_MainPanel.ID = "m_MainPanel";
			m_MainPanel.Width = new Unit(100, UnitType.Percentage);
			m_MainPanel.Style[HtmlTextWriterStyle.TextAlign] = "left";
			m_MainPanel.Controls.Add(m_infoHeaderTable);


			var table = new Table
			{
				Width = new Unit(100, UnitType.Percentage)
			};
			table.Style[HtmlTextWriterStyle.TextAlign] = "left";
			table.CellSpacing = 2;
			table.CellPadding = 2;

			var tr = new TableRow();
			var td = new TableCell
			{
				Width = new Unit(40, UnitType.Percentage)
			};
			td.CssClass = "CSS_TextReq";
			var label = new Label
			{
				Width = new Unit(100, UnitType.Percentage),
				Text = PolishResources.OldPassword + " *:"
			};
			td.Controls.Add(label);
			tr.Cells.Add(td);
			// Fixed IDs let posted values return to the same text boxes on postback. All three
			// password boxes accept at most 128 characters.
			m_OldPasswordTB.ID = "m_OldPasswordTB";
			m_OldPasswordTB.Width = new Unit(98, UnitType.Percentage);
			m_OldPasswordTB.MaxLength = 128;
			m_OldPasswordTB.TextMode = TextBoxMode.Password;
			td = new TableCell { Width = new Unit(60, UnitType.Percentage) };
			td.CssClass = LabelStyle;
			td.Controls.Add(m_OldPasswordTB);
			tr.Cells.Add(td);
			table.Rows.Add(tr);

			tr = new TableRow();
			td = new TableCell { Width = new Unit(40, UnitType.Percentage) };
			td.CssClass = "CSS_TextReq";
			label = new Label
			{
				Width = new Unit(100, UnitType.Percentage),
				Text = PolishResources.NewPassword + " *:"
			};
			td.Controls.Add(label);
			tr.Cells.Add(td);
			m_NewPasswordTB.ID = "m_NewPasswordTB";
			m_NewPasswordTB.Width = new Unit(98, UnitType.Percentage);
			m_NewPasswordTB.MaxLength = 128;
			m_NewPasswordTB.TextMode = TextBoxMode.Password;
			td = new TableCell { Width = new Unit(60, UnitType.Percentage) };
			td.CssClass = LabelStyle;
			td.Controls.Add(m_NewPasswordTB);
			tr.Cells.Add(td);
			table.Rows.Add(tr);

			tr = new TableRow();
			td = new TableCell { Width = new Unit(40, UnitType.Percentage) };
			td.CssClass = "CSS_TextReq";
			label = new Label
			{
				Width = new Unit(100, UnitType.Percentage),
				Text = PolishResources.ConfirmPassword + " *:"
			};
			td.Controls.Add(label);
			tr.Cells.Add(td);
			m_ConfirmedPasswordTB.ID = "m_ConfirmedPasswordTB";
			m_ConfirmedPasswordTB.Width = new Unit(98, UnitType.Percentage);
			m_ConfirmedPasswordTB.MaxLength = 128;
			m_ConfirmedPasswordTB.TextMode = TextBoxMode.Password;
			td = new TableCell { Width = new Unit(60, UnitType.Percentage) };
			td.CssClass = LabelStyle;
			td.Controls.Add(m_ConfirmedPasswordTB);
			tr.Cells.Add(td);
			table.Rows.Add(tr);


			tr = new TableRow();
			td = new TableCell { Width = new Unit(100, UnitType.Percentage), ColumnSpan = 2, HorizontalAlign = HorizontalAlign.Right };
			// The button keeps a fixed ID so that its postback is routed back to SaveButtonClick.
			m_SaveButton.ID = "m_SearchButton";
			m_SaveButton.Text = PolishResources.SavePassword;
			m_SaveButton.CssClass = ButtonStyle;
			td.Controls.Add(m_SaveButton);
			tr.Cells.Add(td);
			table.Rows.Add(tr);

			tr = new TableRow();
			td = new TableCell
			{
				Width = new Unit(40, UnitType.Percentage)
			};
			td.CssClass = LabelStyle;
			label = new Label
			{
				Width = new Unit(100, UnitType.Percentage),
				CssClass = "CSS_LabelTitle",
				Text = PolishResources.AccountInfo
			};
			td.Controls.Add(label);
			tr.Cells.Add(td);
			table.Rows.Add(tr);

			tr = new TableRow();
			td = new TableCell
			{
				Width = new Unit(40, UnitType.Percentage)
			};
			td.CssClass = LabelStyle;
			label = new Label
			{
				Width = new Unit(100, UnitType.Percentage),
				Text = PolishResources.ExpirationDate + ":"
			};

			td.Controls.Add(label);
			tr.Cells.Add(td);
			m_expirationDateLbl.ID = "m_ExpirationDate";
			m_expirationDateLbl.Width = new Unit(98, UnitType.Percentage);
			m_expirationDateLbl.Enabled = true;
			// Shows NoData only while the label is still empty. OnPreRender later overwrites it
			// when password info is available.
			m_expirationDateLbl.Text = string.IsNullOrEmpty(m_expirationDateLbl.Text) ? PolishResources.NoData : m_expirationDateLbl.Text;
			td = new TableCell
			{
				Width = new Unit(60, UnitType.Percentage)
			};
			td.CssClass = LabelStyle;
			td.Controls.Add(m_expirationDateLbl);
			tr.Cells.Add(td);
			table.Rows.Add(tr);

			tr = new TableRow();
			td = new TableCell
			{
				Width = new Unit(40, UnitType.Percentage)
			};
			td.CssClass = LabelStyle;
			label = new Label
			{
				Width = new Unit(100, UnitType.Percentage),
				Text = PolishResources.LoginsAfterExpirationLimit + ":"
			};
			td.Controls.Add(label);
			tr.Cells.Add(td);
			td = new TableCell
			{
				Width = new Unit(40, UnitType.Percentage)
			};
			td.CssClass = LabelStyle;
			m_LoginsAfterExpirationLimit.Text = string.IsNullOrEmpty(m_LoginsAfterExpirationLimit.Text) ? PolishResources.NoData : m_LoginsAfterExpirationLimit.Text;
			td.Controls.Add(m_LoginsAfterExpirationLimit);
			tr.Cells.Add(td);
			table.Rows.Add(tr);

			tr = new TableRow();
			td = new TableCell
			{
				Width = new Unit(40, UnitType.Percentage)
			};
			td.CssClass = LabelStyle;
			label = new Label
			{
				Width = new Unit(100, UnitType.Percentage),
				Text = PolishResources.PasswordMistakes + ":"
			};

			td.Controls.Add(label);
			tr.Cells.Add(td);
			td = new TableCell
			{
				Width = new Unit(40, UnitType.Percentage)
			};
			td.CssClass = LabelStyle;
			m_PasswordMistakes.Text = string.IsNullOrEmpty(m_PasswordMistakes.Text) ? PolishResources.NoData : m_PasswordMistakes.Text;
			td.Controls.Add(m_PasswordMistakes);
			tr.Cells.Add(td);
			table.Rows.Add(tr);

			m_MainPanel.Controls.Add(table);
			Controls.Add(m_MainPanel);
		}
		/// <summary>
		/// Runs after postback events such as the save click, so the labels show the state after a
		/// change. ClearPasswords runs last so that the masking happens after every other step.
		/// </summary>
		protected override void OnPreRender(EventArgs a_e)
		{
			base.OnPreRender(a_e);
			ControlUtility.RegisterClientScript(this);
			ControlUtility.RegisterCss(this);
			SetEnableProperty();

			RefreshPassCredentials();
			RefreshAccountInfo();

			ClearPasswords();
		}
		/// <summary>
		/// Masking keeps the real text out of the rendered page. For example, "abc" becomes
		/// "******", while an empty box stays empty.
		/// </summary>
		private void ClearPasswords()
		{
			// Widok nie moze zwracac hasel
			if (!string.IsNullOrEmpty(m_ConfirmedPasswordTB.Text))
			{
				m_ConfirmedPasswordTB.Text = "******";
			}
			if (!string.IsNullOrEmpty(m_NewPasswordTB.Text))
			{
				m_NewPasswordTB.Text = "******";
			}
			if (!string.IsNullOrEmpty(m_OldPasswordTB.Text))
			{
				m_OldPasswordTB.Text = "******";
			}
		}
		#endregion //Control Events


		#region Helper Methods
		/// <summary>
		/// Case-sensitive ordinal comparison. Two empty boxes count as matching, so an empty new
		/// password passes this check and is handed on to the services.
		/// </summary>
		private bool ConfirmedPasswordCorrect()
		{
			return m_NewPasswordTB.Text == m_ConfirmedPasswordTB.Text;
		}
		#endregion //Helper Methods


		#region Private Methods

		/// <summary>
		/// Leaves the existing header untouched when there is no account. The dictionary
		/// initializer calls Add, so two resource labels with the same text would throw.
		/// </summary>
		private void RefreshAccountInfo()
		{
			if (Account == null)
			{
				return;
			}

			m_infoHeaderTable = InfoHeaderBuilder.GetHeaderTableNew(new Dictionary<string, string>
            {
                {PolishResources.FirstName+":",Account.FirstName},
                {PolishResources.Surname+":",Account.Surname},
                {PolishResources.AccountLoginName+":",Account.Name},
                {PolishResources.PrimaryId+":",Account.PrimaryId},
                {PolishResources.SecondaryId+":",Account.SecondaryId},
                {PolishResources.PhoneNumber+":",Account.PhoneNumber},
                {PolishResources.Street+":",Account.Street},
                {PolishResources.StreetNo+":",Account.StreetNo},
                {PolishResources.ZipCode+":",Account.ZipCode},
                {PolishResources.City+":",Account.City},
            });

		}

		/// <summary>
		/// Leaves the labels as they are when there is no account or no password info. The
		/// expiration date is formatted with the current culture's short date pattern.
		/// </summary>
		private void RefreshPassCredentials()
		{
			if (Account == null)
			{
				return;
			}
			var passInfo = PasswordAuthenticationServiceLayer.GetPasswordInfo(Account.Id);
			if (passInfo == null)
			{
				return;
			}
			m_expirationDateLbl.Text = passInfo.ExpirationDate.ToShortDateString();
			m_LoginsAfterExpirationLimit.Text = passInfo.LoginsAfterExpirationLimit.ToString();
			m_PasswordMistakes.Text = passInfo.MistakesLimit.ToString();

		}

		/// <summary>
		/// The mismatch check happens before any handler is registered or any service is called, so
		/// a mismatch produces exactly one message.
		/// </summary>
		private void SaveButtonClick(object a_sender, EventArgs a_e)
		{
			if (!ConfirmedPasswordCorrect())
			{
				AddMessage(PolishResources.NewPasswordAndConfirmedMismatch, VALIDATOR_TYPE.ERROR);
				return;
			}

			// Each handler is registered for the length of the using block only. Domain events
			// raised by the service calls below become messages for this control, and the handlers
			// are removed once the block exits.
			using (DomainEvents.AccountNotFound.Register(() => AddMessage(PolishResources.AccountNotFound, VALIDATOR_TYPE.ERROR)))
			using (DomainEvents.AuthenticationNotFound.Register(() => AddMessage(PolishResources.AuthenticationNotFound, VALIDATOR_TYPE.ERROR)))
			using (DomainEvents.AuthenticationFailed.Register(() => AddMessage(PolishResources.AuthenticationFailed, VALIDATOR_TYPE.ERROR)))
			using (DomainEvents.ChangingPasswordSucces.Register(() => AddMessage(PolishResources.PasswordChanged, VALIDATOR_TYPE.MSG)))
			using (DomainEvents.PasswordIsNotValid.Register(() => AddMessage(PolishResources.InvalidPassword, VALIDATOR_TYPE.ERROR)))
			using (DomainEvents.PasswordIsTooCommon.Register(() => AddMessage(PolishResources.PasswordIsTooCommon, VALIDATOR_TYPE.ERROR)))
			using (DomainEvents.Error.Register(() => AddMessage(PolishResources.ErrorOccuredMsg, VALIDATOR_TYPE.ERROR)))
			using (DomainEvents.PasswordDuplicate.Register(() => AddMessage(PolishResources.DuplicatePassword, VALIDATOR_TYPE.ERROR)))
			{
				// Raising Error here reaches the handler registered above, which adds
				// ErrorOccuredMsg.
				if (Account == null)
				{
					DomainEvents.Error.Raise();
					return;
				}
				// The password change is attempted only when the history check returns true. A
				// false result skips the change call.
				if (PasswordHistoryServiceLayer.ValidatePassword(Account.Id, m_NewPasswordTB.Text))
				{
					PasswordAuthenticationServiceLayer.ChangePasswordById(Account.Id, m_OldPasswordTB.Text,
						m_NewPasswordTB.Text);
				}
			}
		}

		private static void SetEnableProperty()
		{
		}
		#endregion //Private Methods

		/// <summary>
		/// Subscribers are reached only through MoveNext and MovePrev.
		/// </summary>
		public override event EventHandler<QueryArgNavigation> OnMoveNext;

		public override event EventHandler<QueryArgNavigation> OnMovePrev;

		/// <summary>
		/// The initialisation and state overrides are sealed and empty, so this control keeps no
		/// navigation state of its own.
		/// </summary>
		public sealed override void InitControl(QueryArgNavigation a_NavigationArg)
		{
		}

		protected sealed override void LoadState()
		{
		}

		protected sealed override void SaveState()
		{
		}

		/// <summary>
		/// Forwards the navigation argument unchanged when there are subscribers and does nothing
		/// otherwise.
		/// </summary>
		public override void MoveNext(QueryArgNavigation e)
		{
			if (OnMoveNext != null)
				OnMoveNext(this, e);
		}
		public override void MovePrev(QueryArgNavigation e)
		{
			if (OnMovePrev != null)
				OnMovePrev(this, e);
		}
	}
}
