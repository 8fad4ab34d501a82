/*
 * Authenticates logins and changes passwords over WCF. Authenticate first checks the password and
 * records the login date and attempt in one data-context scope. When the password has not expired
 * and an application id is given, it then opens a second scope to check that application's
 * membership and profiles, and on failure it clears the Success flag. ChangePassword subscribes
 * local handlers to DomainEvents for the length of the call. Those handlers fill in the response
 * while the service layer does the work, so the subscriptions must exist before the scope that
 * performs the change opens.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Activation;
using System.Security.Principal;
using Account.ServiceLayer.Interfaces;
using Account.Services.Contracts.AuthenticateService;
using Account.Services.FaultContracts;
using ServiceExceptionHandler.Common;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ServiceModel;
using RentaRel.Identity.Provider.WebUI.Resources;
using Account.ServiceLayer;
using Account.ServiceLayer.DataTransfer;
using Role.Services;
using Role.Services.Contracts.ProfileService;
using Vip.DomainModel.Events;

namespace Account.Services
{
    [HasDataContext]
    [ErrorServiceBehavior(FaultType = typeof(AuthenticateServiceFault))]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class AuthenticateService : IAuthenticateService
    {
        /// <summary>
        /// These service layers are resolved once per service instance through ObjectBuilder.
        /// </summary>
        private readonly IPasswordAuthenticationServiceLayer m_authService = ObjectBuilder.GetInstance<IPasswordAuthenticationServiceLayer>();
        private readonly ILoggingServiceLayer m_loggingService = ObjectBuilder.GetInstance<ILoggingServiceLayer>();
        private readonly IApplicationServiceLayer m_applicationService = ObjectBuilder.GetInstance<IApplicationServiceLayer>();
        private readonly IUserAccountServiceLayer m_userAccountServiceLayer = ObjectBuilder.GetInstance<IUserAccountServiceLayer>();


        /// <summary>
        /// The result is a flags value, so a single response can report several conditions at once,
        /// such as Success together with ExpiredPassword.
        /// </summary>
        public AuthenticateResponse Authenticate(AuthenticateRequest a_request)
        {
            AuthenticationResult authResult;

            using (SimpleDataContextManager.CreateScoped())
            {
                int? userId;
                // userId may come back without a value; the login date is updated only when it has
                // one.
                authResult = m_authService.Authenticate(a_request.Login, a_request.Password, out userId);
                // One timestamp is taken so the account's login date and the logged attempt carry
                // the same time.
                var now = DateTime.UtcNow;
                if (userId.HasValue)
                {
                    m_userAccountServiceLayer.UpdateLoggingDatePlainSQL(userId.Value, now, authResult.HasFlag(AuthenticationResult.Success));
                }

                // The attempt is always logged under the login string as sent, whether or not it
                // matched an account.
                m_loggingService.RegisterLoggingAttempt(a_request.Login, now, authResult.HasFlag(AuthenticationResult.Success));
            }
            //Authorization to app for user is done afterwards, so we don't leak existence of users.
            if (!authResult.HasFlag(AuthenticationResult.ExpiredPassword))
            {
                if (a_request.ApplicationId != null)
                {
                    using (SimpleDataContextManager.CreateScoped())
                    {
                        //Checks whether user has access to app
                        if (!m_applicationService.IsUserInApplication(a_request.Login, a_request.ApplicationId.Value))
                        {
                            // Success is cleared and AccessToApplicationDenied is added, so
                            // Success|X becomes AccessToApplicationDenied|X. If the password was
                            // already wrong, only the new flag is added.
                            authResult &= ~AuthenticationResult.Success;
                            authResult |= AuthenticationResult.AccessToApplicationDenied;
                            return new AuthenticateResponse(authResult);
                        }
                    
                        // ProfileService is created directly and called in-process while the same
                        // data-context scope is open.
                        ProfileService profileService = new ProfileService();
                        GetProfilesRequest profileRequest = new GetProfilesRequest
                        {
                            AppId = a_request.ApplicationId.Value,
                            AccountName = a_request.Login
                        };
                        var profileResult = profileService.GetAllProfiles(profileRequest);
                    
                        // A null or empty profile list counts as no active profile and yields
                        // InactiveProfile without Success.
                        if (profileResult.Profiles == null || profileResult.Profiles.Count == 0)
                        {
                            authResult &= ~AuthenticationResult.Success;
                            authResult |= AuthenticationResult.InactiveProfile;
                            return new AuthenticateResponse(authResult);
                        }
                    }
                }
            }
            return new AuthenticateResponse(authResult);
        }

        /// <summary>
        /// The outcome is reported only by the DomainEvents handlers registered below. If nothing
        /// raises an event, Success stays false and ErrorMessages stays empty, which is what
        /// happens when the login matches no account.
        /// </summary>
        public ChangePasswordResponse ChangePassword(ChangePasswordRequest a_request)
        {
            ChangePasswordResponse response = new ChangePasswordResponse();
            // This alias lets every handler append to the response's own message list.
            List<string> msgList = response.ErrorMessages;

            // Each failure handler sets Success to false and appends one localized message from
            // UserIntegrationWeb, so several events give several messages. finledSuccess sets
            // Success to true without clearing messages, so Success follows whichever handler ran
            // last.
            void finledAccountNotFound()
            {
                response.Success = false;
                msgList.Add(UserIntegrationWeb.AccountNotFound);
            }

            void finledAuthenticationNotFound()
            {
                response.Success = false;
                msgList.Add(UserIntegrationWeb.PasswordAuthNotFound);
            }

            void finledAuthenticationFailed()
            {
                response.Success = false;
                msgList.Add(UserIntegrationWeb.AuthenticationFailed);
            }

            void finledPasswordWrong()
            {
                response.Success = false;
                msgList.Add(UserIntegrationWeb.InvalidPassword);
            }

            void finledPasswordComon()
            {
                response.Success = false;
                msgList.Add(UserIntegrationWeb.PasswordIsTooCommon);
            }
            
            void finledPasswordDuplicate()
            {
                response.Success = false;
                msgList.Add(UserIntegrationWeb.DuplicatePassword);
            }

            void finledSuccess()
            {
                response.Success = true;
            }
            
            // Every handler registration wraps the data-context scope, so all of them are in place
            // during the service-layer calls. The innermost scope is disposed first and the
            // registrations after it.
            using (DomainEvents.AccountNotFound.Register(finledAccountNotFound))
            using (DomainEvents.AuthenticationNotFound.Register(finledAuthenticationNotFound))
            using (DomainEvents.AuthenticationFailed.Register(finledAuthenticationFailed))
            using (DomainEvents.ChangingPasswordSucces.Register(finledSuccess))
            using (DomainEvents.PasswordIsNotValid.Register(finledPasswordWrong))
            using (DomainEvents.PasswordIsTooCommon.Register(finledPasswordComon))
            using (DomainEvents.PasswordDuplicate.Register(finledPasswordDuplicate))
            using (SimpleDataContextManager.CreateScoped())
            {
                var login = a_request.Login;
                var account = m_userAccountServiceLayer.GetAccountByName(login);

                if ( account != null)
                {
                    var passwordHistory = ObjectBuilder.GetInstance<IPasswordHistoryServiceLayer>();
                    // When the password history check returns false, the change call is skipped
                    // and the response holds only what the handlers have recorded.
                    if (passwordHistory.ValidatePassword(account.Id, a_request.NewPassword))
                    {
                        m_authService.ChangePasswordByLogin_WCF(login, a_request.OldPassword, a_request.NewPassword, a_request.ExpirationDate);
                    }
                    
                }
            }

            return response;
        }
    }
}
