/*
 * Defines the search request and the result shape used by AccountService.FindAccounts. The request
 * carries name, id and address filters plus paging values, and the response pairs the matched
 * accounts with the count reported by the service layer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Account.ServiceLayer;

namespace Account.Services.Contracts.AccountService
{
    [DataContract]
    public class FindAccountResponse
    {
        /// <summary>
        /// ToList copies the sequence at construction and throws ArgumentNullException when
        /// a_accounts is null. The class has no parameterless constructor, which
        /// DataContractSerializer does not need.
        /// </summary>
        public FindAccountResponse(IEnumerable<UserAccountDT> a_accounts, int a_accountCount)
        {
            Accounts = a_accounts.ToList<UserAccountDT>();
            AccountCount = a_accountCount;
        }
        [DataMember]
        public List<UserAccountDT> Accounts { get; set; }
        
        [DataMember]
        public int AccountCount { get; set; }
    }

    [DataContract]
    public class FindAccountsRequest
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string PrimaryId { get; set; }

        [DataMember]
        public string SecondaryId { get; set; }

        [DataMember]
        public string City { get; set; }

        [DataMember]
        public string ZipCode { get; set; }

        [DataMember]
        public string Street { get; set; }

        [DataMember]
        public string StreetNo { get; set; }

        [DataMember]
        public int FirstItemIndex { get; set; }

        /// <summary>
        /// Nullable and passed to the service layer unchanged, so leaving it out sends null rather
        /// than 0.
        /// </summary>
        [DataMember]
        public int? ChunkSize { get; set; }

        [DataMember]
        public string Surname { get; set; }
    }
}
