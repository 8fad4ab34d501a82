/*
 * Adds, checks, changes and removes the password credential attached to an account, and reads its
 * expiry and limit settings. Writes run inside UserAccountUpdater.CustomUpdate, which is given
 * either an id or a login name plus a lambda that receives the loaded account. New passwords pass
 * two validators from the factory in a fixed order, format first and then the common-password
 * list. Every method except Authenticate reports its outcome by raising a DomainEvents event and
 * returning early. Authenticate instead returns combinable AuthenticationResult flags.
 */
using System;
using System.Security.Permissions;
using Vip.DomainModel.Account;
using Vip.DomainModel.Events;
using Vip.DomainModel.IRepositores;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;
using RentaRel.Framework.Environment;
using Account.ServiceLayer.Utils;
using Account.ServiceLayer.Utils.CredentialsValidation;
using Account.ServiceLayer.Utils.CredentialsValidation.Abstract;
using Account.ServiceLayer.DataTransfer;

namespace Account.ServiceLayer
{
    public class PasswordAuthenticationServiceLayer : IPasswordAuthenticationServiceLayer
    {
        /// <summary>
        /// Used directly only by Authenticate to find an account by login; the updater wraps the
        /// same repository for writes.
        /// </summary>
        private readonly IUserAccountRepository m_accountRepository;

        private readonly UserAccountUpdater m_accountUpdater;

        /// <summary>
        /// Checks the format of a new password.
        /// </summary>
        private readonly IRegexValidator m_passwordValidator;

        /// <summary>
        /// Rejects passwords found in the common-password list; Authenticate also uses it to flag a
        /// correct but common password.
        /// </summary>
        private readonly IRegexValidator m_commonPasswordValidator;

        public PasswordAuthenticationServiceLayer(IUserAccountRepository a_accountRepository,
                                                  CredentialsValidationFactory a_credentialsValidationFactory)
        {
            m_accountRepository = a_accountRepository;
            // The updater is built here from the same repository instead of being injected, so
            // both always work on one repository instance.
            m_accountUpdater = new UserAccountUpdater(a_accountRepository);
            m_passwordValidator = a_credentialsValidationFactory.GetInstance(ValidationType.Password);
            m_commonPasswordValidator = a_credentialsValidationFactory.GetInstance(ValidationType.CommonPassword);
        }

        #region Management methods

        /// <summary>
        /// Adds password authentication provider to account of a_userID
        /// </summary>
        /// <param name="a_userID">Id of the account to which authentication provider will be added</param>
        /// <param name="a_password">New password</param>
        /// <param name="a_expirationDate">Password expiration date</param>
        public void AddPasswordAuthentication(Int32 a_userID, String a_password, DateTime a_expirationDate)
        {
            // Rejects years before 1900, which includes default(DateTime) with year 1, so an unset
            // expiration date cannot create a credential.
            if (a_expirationDate.Year < 1900)
            {
                DomainEvents.DateIsNotValid.Raise();
                return;
            }

            // When a password fails both checks, only PasswordIsNotValid is raised, because this
            // check runs first and returns.
            if (!m_passwordValidator.Validate(a_password).IsValid)
            {
                DomainEvents.PasswordIsNotValid.Raise();
                return;
            }

            if (!m_commonPasswordValidator.Validate(a_password).IsValid)
            {
                DomainEvents.PasswordIsTooCommon.Raise();
                return;
            }

            // Passes the id and a null login, so the updater finds the account by id.
            m_accountUpdater.CustomUpdate(a_userID, null, account =>
            {
                var passwordAuthenticationProvider = new PasswordAuthentication();

                // The password and expiration are set on the new provider before it is attached
                // and inserted, so it is stored already filled in.
                passwordAuthenticationProvider.Update(a_password, a_expirationDate);
                account.AddAuthenticationProvider(passwordAuthenticationProvider);

                DataContext.Current().Insert(passwordAuthenticationProvider);
            });
        }

        /// <summary>
        /// Personalisation logic treats password authentication as most important one so
        /// the result of authentication process is tied to the result of this method. 
        /// </summary>
        /// <param name="a_login"></param>
        /// <param name="a_password"></param>
        /// <param name="userId">UserAccount.Id</param>
        /// <returns></returns>
        public AuthenticationResult Authenticate(string a_login, string a_password, out int? userId)
        {
            // An unknown login returns the same result as a wrong password, with userId null.
            var account = m_accountRepository.GetByName(a_login);
            if (account == null)
            {
                userId = null;
                return AuthenticationResult.InvalidLoginOrPassword;
            }
            // userId is set before any later check, so it is filled in for every result after this
            // point, including failures.
            userId = account.Id;

            var passProvider = account.GetAuthenticationProvider<PasswordAuthentication>();

            // An account with no password credential is treated as an internal error rather than
            // as bad input.
            if (passProvider == null)
                return AuthenticationResult.InternalError;

            var passValid = passProvider.Authenticate(a_password);

            // Runs for both outcomes, so any state the provider changed while authenticating is
            // stored before the result is decided.
            DataContext.Current().SubmitChanges();

            AuthenticationResult result;
            if (!passValid)
            {
                // A wrong password returns here directly. This return skips the inactive-account
                // check below, so AccountIsNotActive is not raised in this case.
                if (!passProvider.LastPasswordValid)
                    return AuthenticationResult.InvalidLoginOrPassword;

                // When the check failed but the last password was valid, the flags are chosen in
                // order. An expired credential gives LoginAttemptLimitReached plus
                // ExpiredPassword. Otherwise an exhausted MistakesLimit gives
                // LoginAttemptLimitReached. Otherwise the result is None.
                if (passProvider.ExpirationDate <= DateTimeApp.Now)
                {
                    result = AuthenticationResult.LoginAttemptLimitReached | AuthenticationResult.ExpiredPassword;
                }
                else if (passProvider.MistakesLimit <= 0)
                {
                    result = AuthenticationResult.LoginAttemptLimitReached;
                }
                else
                {
                    result = AuthenticationResult.None;
                }
            }
            else
            {
                // At most one extra flag is added. A correct password that is both expired and
                // common yields Success|ExpiredPassword, because the common-password check runs
                // only when the credential is not expired.
                result = AuthenticationResult.Success;

                if (passProvider.ExpirationDate <= DateTimeApp.Now)
                {
                    result |= AuthenticationResult.ExpiredPassword;
                }
                else if (!m_commonPasswordValidator.Validate(a_password).IsValid)
                {
                    result |= AuthenticationResult.CommonPassword;
                }
            }

            // The inactive flag replaces Success but keeps the other flags; for example,
            // Success|CommonPassword becomes CommonPassword|InactiveAccount.
            if (!account.IsActive)
            {
                DomainEvents.AccountIsNotActive.Raise();
                result &= ~AuthenticationResult.Success;
                result |= AuthenticationResult.InactiveAccount;
            }

            return result;
        }

        /// <summary>
        /// Changes password for UserAccount with a_accountId.
        /// </summary>
        /// <param name="a_accountId">Updated UserAccount's identifier</param>
        /// <param name="a_oldPassword">Actual password</param>
        /// <param name="a_newPassword">New password</param>
        public void ChangePasswordById(Int32 a_accountId, String a_oldPassword, String a_newPassword)
        {
            // Looks the account up by id and passes no expiration date, so ChangePassword falls
            // back to PasswordAuthenticationConfig.DaysBeforeExpiration.
            m_accountUpdater.CustomUpdate(a_accountId, null, account => ChangePassword(account, a_oldPassword, a_newPassword, null));
        }

        /// <summary>
        /// Changes password for UserAccount with a_loginName.
        /// </summary>
        /// <param name="a_loginName">Login name of updated UserAccount</param>
        /// <param name="a_oldPassword">Actual password</param>
        /// <param name="a_newPassword">New password</param>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public void ChangePasswordByLogin(String a_loginName, String a_oldPassword, String a_newPassword)
        {
            // Passes a null expiration date, so the configured expiration period applies, unlike
            // the WCF variant, which can pass one.
            ChangePasswordByLogin_INT(a_loginName, a_oldPassword, a_newPassword, null);
        }
        #endregion

        #region Query methods

        /// <summary>
        /// Gives expired password, login counter and mistask
        /// </summary>
        /// <param name="a_userID"></param>
        /// <returns></returns>
        public PasswordCredentialsDT GetPasswordInfo(Int32 a_userID)
        {
            // A missing account raises Error inside GetAccountByID, while a missing password
            // credential raises AuthenticationNotFound; both return null.
            Vip.DomainModel.Account.Account account = GetAccountByID(a_userID);
            if (account == null)
                return null;

            PasswordAuthentication auth = account.GetAuthenticationProvider<PasswordAuthentication>();
            if (auth == null)
            {
                DomainEvents.AuthenticationNotFound.Raise();
                return null;
            }

            return new PasswordCredentialsDT(auth);
        }

        #endregion

        #region Utils

        /// <summary>
        /// Removes password authentication for the given account
        /// </summary>
        /// <param name="a_userID">User id</param>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public void RemovePasswordAuthentication(Int32 a_userID)
        {
            // Runs through the updater by id, like the other write methods.
            m_accountUpdater.CustomUpdate(a_userID, null, account =>
            {
                account.RemoveAuthenticationProvider<PasswordAuthentication>();
            });
        }


        /// <summary>
        /// Shared by every password-change path. It runs the same two validations in the same order
        /// as AddPasswordAuthentication, then needs an existing password credential, and then the
        /// provider checks the old password. Each failure raises its own event and returns; only a
        /// full pass raises ChangingPasswordSucces.
        /// </summary>
        private void ChangePassword(Vip.DomainModel.Account.Account a_account, String a_oldPassword, String a_newPassowrd, DateTime? a_expirationDate)
        {
            if (!m_passwordValidator.Validate(a_newPassowrd).IsValid)
            {
                DomainEvents.PasswordIsNotValid.Raise();
                return;
            }

            if (!m_commonPasswordValidator.Validate(a_newPassowrd).IsValid)
            {
                DomainEvents.PasswordIsTooCommon.Raise();
                return;
            }

            PasswordAuthentication passwordAuth = a_account.GetAuthenticationProvider<PasswordAuthentication>();

            if (passwordAuth == null)
            {
                DomainEvents.AuthenticationNotFound.Raise();
                return;
            }

            // An explicit date goes to one ChangePassword overload; otherwise the overload taking
            // PasswordAuthenticationConfig.DaysBeforeExpiration is used.
            bool result = a_expirationDate.HasValue ?
                            passwordAuth.ChangePassword(a_oldPassword, a_newPassowrd, a_expirationDate.Value)
                            : passwordAuth.ChangePassword(a_oldPassword, a_newPassowrd, PasswordAuthenticationConfig.DaysBeforeExpiration);
            if (!result)
            {
                DomainEvents.AuthenticationFailed.Raise();
                return;
            }

            DomainEvents.ChangingPasswordSucces.Raise();
        }
        #endregion


        #region Private methods

        /// <summary>
        /// Raises the generic Error event for an unknown id but still returns null, leaving the
        /// caller to stop.
        /// </summary>
        private static Vip.DomainModel.Account.Account GetAccountByID(Int32 a_userID)
        {
            Vip.DomainModel.Account.Account account = DataContext.Current().GetById<Vip.DomainModel.Account.Account>(a_userID);
            if (account == null)
            {
                DomainEvents.Error.Raise();
            }
            return account;
        }
        #endregion

        #region WCF Methods

        /// <summary>
        /// Same as ChangePasswordByLogin but carries no role demand and lets the caller set the new
        /// expiration date.
        /// </summary>
        public void ChangePasswordByLogin_WCF(String a_loginName, String a_oldPassword, String a_newPassword, DateTime? a_expirationDate)
        {
            ChangePasswordByLogin_INT(a_loginName, a_oldPassword, a_newPassword, a_expirationDate);
        }

        private void ChangePasswordByLogin_INT(String a_loginName, String a_oldPassword, String a_newPassword, DateTime? a_expirationDate)
        {
            // Passes a null id and the login name, so the updater looks the account up by login.
            m_accountUpdater.CustomUpdate(null, a_loginName, account => ChangePassword(account, a_oldPassword, a_newPassword, a_expirationDate));
        }

        #endregion
    }
}
