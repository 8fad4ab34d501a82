/*
 * Request for the accounts holding a role identified by name rather than id; the response keeps
 * the supplied account list reference as Accounts.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Role.Services.Contracts.RoleService
{
    [DataContract]
    public class GetAccountsInRoleByRoleNameRequest
    {
        [DataMember]
        public string RoleName { get; set; }
    }

    [DataContract]
    public class GetAccountsInRoleByRoleNameResponse
    {
        public GetAccountsInRoleByRoleNameResponse(List<ServiceLayer.AccountDT> a_accounts)
        {
            Accounts = a_accounts;
        }

        [DataMember]
        public List<ServiceLayer.AccountDT> Accounts { get; set; }
    }
}
