/*
 * Holds the single-account lookup contracts for AccountService.GetAccount, with a request that
 * offers several alternative keys.
 */
using System.Runtime.Serialization;
using Account.ServiceLayer;

namespace Account.Services.Contracts.AccountService
{
    [DataContract]
    public class GetAccountRequest
    {
        [DataMember]
        public string PrimaryId { get; set; }

        [DataMember]
        public string SecondaryId { get; set; }

        [DataMember]
        public string AccountName { get; set; }

        /// <summary>
        /// When Id has a value it overrides every string key in GetAccount.
        /// </summary>
        [DataMember]
        public int? Id { get; set; }
    }

    [DataContract]
    public class GetAccountResponse
    {
        [DataMember]
        public UserAccountDT Account { get; set; }

        public GetAccountResponse(UserAccountDT a_account)
        {
            Account = a_account;
        }
    }
}
