/*
 * Request to activate a role by id, and a response carrying a role result code, both as public
 * fields.
 */
using System.Runtime.Serialization;

namespace Role.Services.Contracts.RoleService.ActivateRole
{
    [DataContract]
    public class ActivateRoleRequest
    {
        [DataMember]
        public int RoleId;
    }

    [DataContract]
    public class ActivateRoleResponse
    {
        [DataMember]
        public RoleResult ResultCode;
    }
}
