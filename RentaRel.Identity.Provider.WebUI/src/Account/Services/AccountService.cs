/*
 * Serves account lookups over WCF by passing each request to service layers resolved through
 * ObjectBuilder. Every method opens a scope with SimpleDataContextManager.CreateScoped around its
 * service-layer calls and builds the response only after that scope is disposed. Single-account
 * lookups pick exactly one key in a fixed priority order. The first key that is non-null, or for
 * strings non-empty, wins and the others are ignored. When no key is set, no query runs and the
 * response carries a null account instead of an error. The class attributes name
 * AccountServiceFault as the fault type used by ErrorServiceBehavior.
 */
using System.Collections.Generic;
using System.ServiceModel.Activation;
using System.Security.Principal;
using Account.ServiceLayer.Interfaces;
using Account.Services.Contracts.AccountService;
using Account.Services.FaultContracts;
using Account.ServiceLayer;
using ServiceExceptionHandler.Common;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ServiceModel;

namespace Account.Services
{
    [HasDataContext]
    [ErrorServiceBehavior(FaultType = typeof(AccountServiceFault))]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class AccountService : IAccountService
    {
        /// <summary>
        /// Resolved once when the service instance is created and shared by FindAccounts,
        /// GetAccount and the user branch of GetAccountInfo.
        /// </summary>
        private readonly IUserAccountServiceLayer m_AccUserService =
        ObjectBuilder.GetInstance<IUserAccountServiceLayer>();


        /// <summary>
        /// Forwards the request's name, id and address filters together with its paging values
        /// FirstItemIndex and ChunkSize, and returns the matches along with the count the service
        /// layer reports through its out parameter.
        /// </summary>
        public FindAccountResponse FindAccounts(FindAccountsRequest a_request)
        {
            int accountCount;
            IEnumerable<UserAccountDT> foundUsers;
            using (SimpleDataContextManager.CreateScoped())
            {
                // The returned sequence is turned into a list only inside the FindAccountResponse
                // constructor, which runs after this scope has been disposed.
                foundUsers = m_AccUserService.FindAccounts(
                            a_request.Name,
                            a_request.Surname,
                            a_request.FirstName,
                            a_request.PrimaryId,
                            a_request.SecondaryId,
                            a_request.City,
                            a_request.ZipCode,
                            a_request.Street,
                            a_request.StreetNo,
                            (int[])null,
                            (int?)null,
                            a_request.FirstItemIndex,
                            a_request.ChunkSize,
                            (string)null,
                            (bool?)null,
                            out accountCount);
            }
            return new FindAccountResponse(foundUsers, accountCount);
        }

        /// <summary>
        /// Key priority is Id, then PrimaryId, then AccountName, then SecondaryId. For example, a
        /// request with PrimaryId "A" and AccountName "b" queries by PrimaryId only, and an empty
        /// string counts as absent.
        /// </summary>
        public GetAccountResponse GetAccount(GetAccountRequest a_request)
        {
            UserAccountDT foundAccount = null;
            using (SimpleDataContextManager.CreateScoped())
            {
                if (a_request.Id != null)
                {
                    foundAccount = m_AccUserService.GetAccountById(a_request.Id.Value);
                }
                else if (!string.IsNullOrEmpty(a_request.PrimaryId))
                {
                    foundAccount = m_AccUserService.GetAccountByPrimaryId(a_request.PrimaryId);
                }
                else if (!string.IsNullOrEmpty(a_request.AccountName))
                {
                    foundAccount = m_AccUserService.GetAccountByName(a_request.AccountName);
                }
                else if (!string.IsNullOrEmpty(a_request.SecondaryId))
                {
                    foundAccount = m_AccUserService.GetAccountBySecondaryId(a_request.SecondaryId);
                }
            }
            return new GetAccountResponse(foundAccount);
        }

        /// <summary>
        /// Branches on the request's AccountType, and user and system accounts use different key
        /// orders. An AccountType that matches neither case returns the freshly constructed
        /// response, which has no account and a default AccountType.
        /// </summary>
        public GetAccountInfoResponse GetAccountInfo(GetAccountInfoRequest a_request)
        {
            GetAccountInfoResponse res = new GetAccountInfoResponse();

            switch (a_request.AccountType)
            {
                case AccountType.CommonUser:
                    UserAccountDT foundUserAccount = null;
                    using (SimpleDataContextManager.CreateScoped())
                    {
                        // User key priority here is Id, then AccountName, then
                        // UserAccount.PrimaryId, then UserAccount.SecondaryId. This differs from
                        // GetAccount, where PrimaryId comes before AccountName.
                        if (a_request.Id != null)
                        {
                            foundUserAccount = m_AccUserService.GetAccountById(a_request.Id.Value);
                        }
                        else if (!string.IsNullOrEmpty(a_request.AccountName))
                        {
                            foundUserAccount = m_AccUserService.GetAccountByName(a_request.AccountName);
                        }
                        else if (a_request.UserAccount != null && !string.IsNullOrEmpty(a_request.UserAccount.PrimaryId))
                        {
                            foundUserAccount = m_AccUserService.GetAccountByPrimaryId(a_request.UserAccount.PrimaryId);
                        }
                        else if (a_request.UserAccount != null && !string.IsNullOrEmpty(a_request.UserAccount.SecondaryId))
                        {
                            foundUserAccount = m_AccUserService.GetAccountBySecondaryId(a_request.UserAccount.SecondaryId);
                        }
                    }
                    // The factory marks the response as CommonUser even when no account was found.
                    res = GetAccountInfoResponse.GetAccountInfoResponseForUserAccount(foundUserAccount);
                    break;
                case AccountType.Application:
                    SystemAccountDT foundSystemAccount = null;
                    using (SimpleDataContextManager.CreateScoped())
                    {
                        // Unlike the user service layer, the system account layer is resolved on
                        // every call, inside the scope.
                        var systemAccountService = ObjectBuilder.GetInstance<ISystemAccountServiceLayer>();
                        // System key priority is Id, then AccountName, then
                        // SystemAccount.SystemName.
                        if (a_request.Id != null)
                        {
                            foundSystemAccount = systemAccountService.GetAccountById_WCF(a_request.Id.Value);
                        }
                        else if (!string.IsNullOrEmpty(a_request.AccountName))
                        {
                            foundSystemAccount = systemAccountService.GetAccountByName_WCF(a_request.AccountName);
                        }
                        else if (a_request.SystemAccount != null && !string.IsNullOrEmpty(a_request.SystemAccount.SystemName))
                        {
                            foundSystemAccount = systemAccountService.GetAccountBySystemName_WCF(
                                a_request.SystemAccount.SystemName);
                        }
                    }
                    res = GetAccountInfoResponse.GetAccountInfoResponseForSystemAccount(foundSystemAccount);
                    break;
            }

            return res;
        }
    }
}
