/*
 * Request for the accounts holding one role, by id. The response stores the list reference it is
 * given, without filtering it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Role.Services.Contracts.RoleService
{
    [DataContract]
    public class GetAccountsInRoleRequest
    {
        [DataMember]
        public int RoleId { get; set; }
    }

    [DataContract]
    public class GetAccountsInRoleResponse
    {
        public GetAccountsInRoleResponse(List<ServiceLayer.AccountDT> a_accounts)
        {
            Accounts = a_accounts;
        }

        [DataMember]
        public List<ServiceLayer.AccountDT> Accounts { get; set; }
    }
}
