/*
 * Builds GetAccountInfo requests and responses for user accounts and system accounts. AccountType
 * selects the branch AccountService.GetAccountInfo takes, and it can be set only through the
 * constructor. The two static factories fill in the matching nested parameter object, UserAccount
 * or SystemAccount, next to the shared Id and AccountName keys. The response likewise sets exactly
 * one account property and records which kind it holds.
 */
using System.Runtime.Serialization;
using Account.ServiceLayer;

namespace Account.Services.Contracts.AccountService
{
    [DataContract]
    public class GetAccountInfoRequest
    {
        /// <summary>
        /// The private setter means code can set AccountType only through the constructor; the
        /// serializer still fills it from the message.
        /// </summary>
        [DataMember]
        public AccountType AccountType { get; private set; }

        [DataMember]
        public string AccountName { get; set; }

        [DataMember]
        public int? Id { get; set; }

        [DataMember]
        public UserAccountInParams UserAccount { get; set; }

        /// <summary>
        /// SystemAccount can be set in code only by CreateAccountInfoRequestForSystemAccount, so a
        /// request built any other way carries null here. UserAccount, by contrast, has a public
        /// setter.
        /// </summary>
        [DataMember]
        public SystemAccountInParams SystemAccount { get; private set; }

        /// <summary>
        /// Sets only the shared keys; the nested parameters stay null until a factory or a caller
        /// assigns them.
        /// </summary>
        public GetAccountInfoRequest(
            AccountType a_AccountType,
            int? a_Id, 
            string a_AccountName
        )
        {
            Id = a_Id;
            AccountName = a_AccountName;
            AccountType = a_AccountType;
        }

        /// <summary>
        /// Builds a CommonUser request. The service reads a_UserAccount's ids only when neither
        /// a_Id nor a non-empty a_AccountName is given.
        /// </summary>
        public static GetAccountInfoRequest CreateAccountInfoRequestForUserAccount(
            int? a_Id, 
            string a_AccountName, 
            UserAccountInParams a_UserAccount
        )
        {
            GetAccountInfoRequest request = new GetAccountInfoRequest(AccountType.CommonUser, a_Id, a_AccountName);
            request.UserAccount = a_UserAccount;
            return request;
        }

        /// <summary>
        /// Builds an Application request. a_systemAccount's SystemName is used only when neither
        /// a_Id nor a non-empty a_AccountName is given.
        /// </summary>
        public static GetAccountInfoRequest CreateAccountInfoRequestForSystemAccount(
            int? a_Id,
            string a_AccountName,
            SystemAccountInParams a_systemAccount
        )
        {
            GetAccountInfoRequest request = new GetAccountInfoRequest(AccountType.Application, a_Id, a_AccountName);
            request.SystemAccount = a_systemAccount;
            return request;
        }
    }

    /// <summary>
    /// The explicit contract Name keeps the serialized type name the same as the class name.
    /// </summary>
    [DataContract(Name = "SystemAccountInParams")]
    public class SystemAccountInParams
    {
        [DataMember]
        public string SystemName { get; private set; }

        public SystemAccountInParams(string a_SystemName)
        {
            SystemName = a_SystemName;
        }
    }

    [DataContract(Name = "UserAccountInParams")]
    public class UserAccountInParams
    {
        [DataMember]
        public string PrimaryId { get; private set; }
        [DataMember]
        public string SecondaryId { get; private set; }

        /// <summary>
        /// Either id may be null or empty; the service skips such a value and tries the next key.
        /// </summary>
        public UserAccountInParams(string a_PrimaryId, string a_SecondaryId)
        {
            PrimaryId = a_PrimaryId;
            SecondaryId = a_SecondaryId;
        }
    }

    [DataContract]
    public class GetAccountInfoResponse
    {
        /// <summary>
        /// Set only by GetAccountInfoResponseForUserAccount, and it stays null for system account
        /// responses.
        /// </summary>
        [DataMember]
        public UserAccountDT UserAccount { get; private set; }

        [DataMember]
        public SystemAccountDT SystemAccount { get; set; }

        [DataMember]
        public AccountType AccountType { get; private set; }

        /// <summary>
        /// AccountType is set to CommonUser even when a_account is null, so callers must check
        /// UserAccount itself to tell whether an account was found.
        /// </summary>
        public static GetAccountInfoResponse GetAccountInfoResponseForUserAccount(UserAccountDT a_account)
        {
            GetAccountInfoResponse res = new GetAccountInfoResponse();
            res.UserAccount = a_account;
            res.AccountType = AccountType.CommonUser;
            return res;
        }

        /// <summary>
        /// AccountType is set to Application even when a_account is null.
        /// </summary>
        public static GetAccountInfoResponse GetAccountInfoResponseForSystemAccount(SystemAccountDT a_account)
        {
            GetAccountInfoResponse res = new GetAccountInfoResponse();
            res.SystemAccount = a_account;
            res.AccountType = AccountType.Application;
            return res;
        }
    }
}
