/*
 * Adapts ASP.NET membership to remote account and authentication services. Validating credentials,
 * changing passwords, listing accounts and looking one up by login or id each create a fresh
 * service client. Each maps the response to a bool or MembershipUser objects and pushes
 * user-facing messages or codes into the shared MessageContainer. Initialize has to run first: it
 * fills the endpoint names and ApplicationName from the provider configuration, and
 * ApplicationName supplies the optional application id sent with authentication. Every implemented
 * call logs any exception under "VIP.Internal" and rethrows it; the remaining membership
 * operations throw NotSupportedException.
 */
using System;
using System.Collections.Specialized;
using System.Web.Security;
using Account.ServiceLayer;
using Account.ServiceLayer.DataTransfer;
using RentaRel.Framework.AuthorizationProviders.VIPMembershipProvider;
using RentaRel.Framework.Log;
using RentaRel.Framework.UserMessages;
using MessageContainer = RentaRel.Framework.UserMessages.MessageContainer;
using RentaRel.Identity.Provider.WebUI.MAIS.Providers.Lang;

namespace RentaRel.Identity.Provider.WebUI.MAIS.Providers
{
	/// <summary>
	/// Dostawca uwierzytelniania użytkowników wykorzystujący mechanizm wewnętrznego VIP-a.
	/// </summary>
	internal class InternalVIPMembershipProvider : MembershipProvider
	{
		/// <summary>
		/// These keys are looked up in the provider's configuration collection during Initialize.
		/// </summary>
		private const string AUTHENTICATION_ENDPOINT_NAME = "authenticationEndpointName";
		private const string ACCOUNT_ENDPOINT_NAME = "accountEndpointName";
		private const string PROFILE_ENDPOINT_NAME = "profileEndpointName";
		private const string APPLICATION_NAME = "applicationName";
		private const string CHECK_IF_USER_HAS_ACTIVE_PROFILE = "checkIfUserHasActiveProfile";
		/// <summary>
		/// This name is used when the configuration gives the provider no name.
		/// </summary>
		private const string DEFAULT_PROVIDER_NAME = "VipMembershipProvider";

		#region Properties

		public string AuthenticationEndpointName
		{
			get;
			set;
		}

		public string AccountEndpointName
		{
			get;
			set;
		}

		public string ProfileEndpointName
		{
			get;
			set;
		}
		
		public override string ApplicationName
		{
			get;
			set;
		}

		/// <summary>
		/// ApplicationName is parsed as an integer application id; an empty ApplicationName gives
		/// null (no application), a non-numeric one makes Int32.Parse throw.
		/// </summary>
		protected virtual string ApplicationIdKey => "CURRENT_APPLICATION_ID";

		protected virtual int? ApplicationId => String.IsNullOrEmpty(ApplicationName) ? (int?)null : Int32.Parse(ApplicationName);
		
		public bool LogErrors
		{
			get;
			set;
		}

		public string LogDirectory
		{
			get;
			set;
		}

		#endregion

		#region Initialization

		public override void Initialize(string a_name, NameValueCollection a_config)
		{
			if (a_config == null)
			{
				throw new ArgumentNullException("a_config");
			}

			if (String.IsNullOrEmpty(a_name))
			{
				a_name = DEFAULT_PROVIDER_NAME;
			}

			// The three endpoint keys are read with the third argument true and applicationName
			// with false, all defaulting to empty; an empty applicationName leaves ApplicationId
			// null, so ValidateUser sends no application id.
			InternalProviderConfigReader configReader = new InternalProviderConfigReader(a_name);

			AuthenticationEndpointName = configReader.GetConfigValue(a_config, AUTHENTICATION_ENDPOINT_NAME, true, String.Empty);
			AccountEndpointName = configReader.GetConfigValue(a_config, ACCOUNT_ENDPOINT_NAME, true, String.Empty);
			ProfileEndpointName = configReader.GetConfigValue(a_config, PROFILE_ENDPOINT_NAME, true, String.Empty);

			ApplicationName = configReader.GetConfigValue(a_config, APPLICATION_NAME, false, String.Empty);
			
			// The base call runs after the custom keys are read and sets the provider Name, which
			// every MembershipUser built below carries as its provider name.
			base.Initialize(a_name, a_config);
		}

		#endregion

		#region Overriden methods

		public override bool ChangePassword(string a_username, string a_oldPassword, string a_newPassword)
		{
			bool retVal;

			try
			{
				var authenticateService = new Account.Services.AuthenticateService();

				var request = new Account.Services.Contracts.AuthenticateService.ChangePasswordRequest()
				{
					Login = a_username,
					OldPassword = a_oldPassword,
					NewPassword = a_newPassword
				};

				var response = authenticateService.ChangePassword(request);

				// On failure each error message from the service is queued in MessageContainer; a
				// null list adds nothing. The return value is response.Success either way.
				if (!response.Success)
				{
					if (response.ErrorMessages != null)
					{
						foreach (string errorMessage in response.ErrorMessages)
						{
							MessageContainer.MessageCodeMechanism.AddMessage(errorMessage);
						}
					}
				}

				retVal = response.Success;
			}
			catch (Exception exc)
			{
				Logger.LogError("VIP.Internal", "Unhandled exception", exc);

				throw;
			}

			return retVal;
		}

		public override MembershipUserCollection GetAllUsers(int a_pageIndex, int a_pageSize, out int a_totalRecords)
		{
			MembershipUserCollection retVal;

			try
			{
				var accountService = new Account.Services.AccountService();

				// The request carries no filter and the page index and size are not passed on.
				// Every returned account is added, and a_totalRecords is the size of that whole
				// list rather than of one page.
				var request = new Account.Services.Contracts.AccountService.FindAccountsRequest();

				var response = accountService.FindAccounts(request);

				retVal = new MembershipUserCollection();

				// The service supplies no creation, activity, password-change or lockout dates, so
				// DateTime.MinValue fills them.
				var date = DateTime.MinValue;

				foreach (var account in response.Accounts)
				{
					// The user name here is the login alone, unlike GetUser, which appends the
					// person's names. isApproved is true only for an active, non-removed account,
					// and isLockedOut is always false.
					retVal.Add(new MembershipUser(Name, 
												  account.Name, 
												  account.Id, 
												  account.Email, 
												  null,
												  null, 
												  (account.IsActive && !account.IsRemoved),
												  false, 
												  date, 
												  (account.LastSuccessLoggingDate.HasValue ? account.LastSuccessLoggingDate.Value : DateTime.MinValue), 
												  date, 
												  date, 
												  date));
				}

				a_totalRecords = retVal.Count;
			}
			catch (Exception exc)
			{
				Logger.LogError("VIP.Internal", "Unhandled exception", exc);

				throw;
			}

			return retVal;
		}

		/// <summary>
		/// Pobiera i zwraca dane użytkownika znajdującego się w bazie użytkowników VIP dla wskazanego loginu. 
		/// </summary>
		/// <param name="a_username">Login użytkownika.</param>
		/// <returns>Wygenerowana instancja klasy klasy <see cref="MembershipUser"/>.</returns>
		public override MembershipUser GetUser(string a_username, bool a_userIsOnline)
		{
			MembershipUser retVal;

			try
			{
				if (a_username == null)
				{
					throw new ArgumentNullException("a_username");
				}

				// Whitespace-only logins are rejected too. Both argument checks sit inside the
				// try, so these exceptions are also logged before they propagate.
				if (a_username.Trim() == String.Empty)
				{
					throw new ArgumentException("Nazwa użytkownika nie może być pusta.", "a_username");
				}

				var accountService = new Account.Services.AccountService();

				var request = new Account.Services.Contracts.AccountService.GetAccountRequest()
				{
					AccountName = a_username
				};

				Account.Services.Contracts.AccountService.GetAccountResponse response = accountService.GetAccount(request);

				if (response != null && response.Account != null)
				{
					var account = response.Account;

                    // The MembershipUser name is built as "Name; FirstName Surname"; for example,
                    // login "login" with names "First" and "Last" gives "login; First Last". Last
                    // login falls back to DateTime.MinValue when the account has never logged in.
                    retVal = new MembershipUser(Name, 
												account.Name + "; " + account.FirstName + " " + account.Surname, 
												account.Id, 
												account.Email, 
												null,
												null, 
												(account.IsActive && !account.IsRemoved),
												false, 
												DateTime.MinValue,
												(account.LastSuccessLoggingDate.HasValue ? account.LastSuccessLoggingDate.Value : DateTime.MinValue),
												DateTime.MinValue,
												DateTime.MinValue,
												DateTime.MinValue);
				}
				else
				{
					// A null response or a response without an account yields null, which
					// membership callers read as an unknown user.
					retVal = null;
				}
			}
			catch (Exception exc)
			{
				Logger.LogError("VIP.Internal", "Unhandled exception", exc);

				throw;
			}

			return retVal;
		}

		/// <summary>
		/// Pobiera i zwraca dane użytkownika znajdującego się w bazie użytkowników VIP dla wskazanego Id. 
		/// </summary>
		/// <param name="a_providerUserKey">Identyfikator użytkownika.</param>
		/// <returns>Wygenerowana instancja klasy klasy <see cref="MembershipUser"/>.</returns>
		public override MembershipUser GetUser(object a_providerUserKey, bool a_userIsOnline)
		{
			try
			{
                MembershipUser result;
				if (a_providerUserKey == null)
				{
					throw new ArgumentNullException("a_providerUserKey");
				}

				int id;

				// The key may be a boxed int or anything whose ToString parses as an int. For
				// example, the string "42" gives id 42, while "4.2" or a Guid throws
				// ArgumentException.
				if (a_providerUserKey is int)
				{
					id = (int)a_providerUserKey;
				}
				else if (int.TryParse(a_providerUserKey.ToString(), out id) == false)
				{
					throw new ArgumentException("Nieodpowiedni typ identyfikatora użytkownika. Dopuszczalne typy: liczba całkowita lub tekst możliwy do przekształcenia na liczbę całkowitą.", "a_providerUserKey");
				}

				var accountService = new Account.Services.AccountService();

				var request = new Account.Services.Contracts.AccountService.GetAccountRequest()
				{
					Id = id
				};

				Account.Services.Contracts.AccountService.GetAccountResponse response = accountService.GetAccount(request);

				if (response != null && response.Account != null)
				{
					var account = response.Account;
                    // This uses the same mapping as the login overload, so both lookups return
                    // identically shaped users for the same account.
                    result = new MembershipUser(Name, 
												account.Name + "; " + account.FirstName + " " + account.Surname, 
												account.Id, 
												account.Email, 
												null,
												null, 
												(account.IsActive && !account.IsRemoved),
												false, 
												DateTime.MinValue, 
												(account.LastSuccessLoggingDate.HasValue ? account.LastSuccessLoggingDate.Value : DateTime.MinValue), 
												DateTime.MinValue,
												DateTime.MinValue,
                                                DateTime.MinValue);
				}
				else
				{
                    result = null;
				}
                return result;
			}
			catch (Exception exc)
			{
				Logger.LogError("VIP.Internal", "Unhandled exception", exc);

				throw;
			}
		}

		public override bool ValidateUser(string a_username, string a_password)
		{
			try
			{
				var authenticateService = new Account.Services.AuthenticateService();

				var request = new Account.Services.Contracts.AuthenticateService.AuthenticateRequest()
				{
					Login = a_username,
					Password = a_password
				};

				// The application id is attached only when ApplicationName is set. Each read of
				// ApplicationId parses ApplicationName again.
				if (ApplicationId.HasValue)
				{
					request.ApplicationId = ApplicationId.Value;
				}

				var response = authenticateService.Authenticate(request);

				bool retVal = response.Success;

				// A failure turns the result flags into queued messages. A success that also has
				// the CommonPassword flag set still returns true, but first adds code "-5" for the
				// caller.
				if (!retVal)
				{
					GetMessagesForAuthenticationResult(response.Result);
				}
				else if ((response.Result & AuthenticationResult.CommonPassword) > 0)
				{
					MessageContainer.MessageCodeMechanism.AddCode("-5");
				}
                
				return retVal;
			}
			catch (Exception exc)
			{
				Logger.LogError("VIP.Internal", "Unhandled exception", exc);

				throw;
			}
		}

		/// <summary>
		/// Success, InvalidLoginOrPassword and InternalError are compared as whole values, and each
		/// produces a single message. Any other value is treated as a flag combination, and each
		/// set flag adds its own message. For example, InactiveAccount together with
		/// ExpiredPassword adds two messages plus code "-4".
		/// </summary>
		private static void GetMessagesForAuthenticationResult(AuthenticationResult a_result)
		{
			if (a_result == AuthenticationResult.Success)
			{
				MessageContainer.MessageCodeMechanism.AddMessage(Lang.AuthorizationProviders_VIPMembershipProvider.AuthenticationSuccess);
			}
			else if (a_result == AuthenticationResult.InvalidLoginOrPassword)
			{
				MessageContainer.MessageCodeMechanism.AddMessage(Lang.AuthorizationProviders_VIPMembershipProvider.InvalidLoginOrPassword);
			}
			else if (a_result == AuthenticationResult.InternalError)
			{
				MessageContainer.MessageCodeMechanism.AddMessage(Lang.AuthorizationProviders_VIPMembershipProvider.InternalError);
			}
			else
			{
				if ((a_result & AuthenticationResult.InactiveAccount) > 0)
				{
					MessageContainer.MessageCodeMechanism.AddMessage(Lang.AuthorizationProviders_VIPMembershipProvider.InactiveAccount);
				}

				if ((a_result & AuthenticationResult.AccessToApplicationDenied) > 0)
				{
					MessageContainer.MessageCodeMechanism.AddMessage(Lang.AuthorizationProviders_VIPMembershipProvider.AccessToApplicationDenied);
				}

				if ((a_result & AuthenticationResult.InactiveProfile) > 0)
				{
					MessageContainer.MessageCodeMechanism.AddMessage(Lang.AuthorizationProviders_VIPMembershipProvider.InactiveProfile);
				}

				if ((a_result & AuthenticationResult.LoginAttemptLimitReached) > 0)
				{
					MessageContainer.MessageCodeMechanism.AddMessage(Lang.AuthorizationProviders_VIPMembershipProvider.LoginAttemptLimitReached);
				}

				if ((a_result & AuthenticationResult.ExpiredPassword) > 0)
				{
					// The code is added before the message, so the caller sees both for an expired
					// password.
					MessageContainer.MessageCodeMechanism.AddCode("-4");
					MessageContainer.MessageCodeMechanism.AddMessage(Lang.AuthorizationProviders_VIPMembershipProvider.PasswordExpired);
				}
			}
		}

		/// <summary>
		/// These policy values are fixed and are not read from configuration in Initialize.
		/// </summary>
		public override bool EnablePasswordReset => false;

		public override bool EnablePasswordRetrieval	=> false;

		public override int MaxInvalidPasswordAttempts	=> 0;

		public override int MinRequiredNonAlphanumericCharacters => 0;

		public override int MinRequiredPasswordLength	=> 0;

		public override int PasswordAttemptWindow => 0;

		public override MembershipPasswordFormat PasswordFormat => MembershipPasswordFormat.Clear;

		public override string PasswordStrengthRegularExpression => String.Empty;

		public override bool RequiresQuestionAndAnswer => false;

		public override bool RequiresUniqueEmail => false;

		/// <summary>
		/// The remaining operations are not supported. Calling any of them throws
		/// NotSupportedException without logging, since they have no try block.
		/// </summary>
		public override bool ChangePasswordQuestionAndAnswer(string a_username, string a_password, string a_newPasswordQuestion, string a_newPasswordAnswer)
		{
			throw new NotSupportedException();
		}

		public override MembershipUser CreateUser(string a_username, string a_password, string a_email, string a_passwordQuestion, string a_passwordAnswer, bool a_isApproved, object a_providerUserKey, out MembershipCreateStatus a_status)
		{
			throw new NotSupportedException();
		}

		public override bool DeleteUser(string a_username, bool a_deleteAllRelatedData)
		{
			throw new NotSupportedException();
		}

		public override MembershipUserCollection FindUsersByEmail(string a_emailToMatch, int a_pageIndex, int a_pageSize, out int a_totalRecords)
		{
			throw new NotSupportedException();
		}

		public override MembershipUserCollection FindUsersByName(string a_usernameToMatch, int a_pageIndex, int a_pageSize, out int a_totalRecords)
		{
			throw new NotSupportedException();
		}

		public override int GetNumberOfUsersOnline()
		{
			throw new NotSupportedException();
		}

		public override string GetPassword(string a_username, string a_answer)
		{
			throw new NotSupportedException();
		}

		public override string GetUserNameByEmail(string a_email)
		{
			throw new NotSupportedException();
		}

		public override string ResetPassword(string a_username, string a_answer)
		{
			throw new NotSupportedException();
		}

		public override bool UnlockUser(string a_username)
		{
			throw new NotSupportedException();
		}

		public override void UpdateUser(MembershipUser a_user)
		{
			throw new NotSupportedException();
		}

		#endregion
    }
}
