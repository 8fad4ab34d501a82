/*
 * Request for the roles an account has within one application, by account name and application id.
 */
using System.Runtime.Serialization;

namespace Role.Services.Contracts.RoleService
{
    [DataContract]
    public class GetRoles4AccountInAppliactionRequest
    {
        [DataMember]
        public string AccountName { get; set; }

        [DataMember]
        public int AppId { get; set; }
    }
}
