/*
 * Request to deactivate a role by id, and a response carrying a role result code, both as public
 * fields.
 */
using System.Runtime.Serialization;

namespace Role.Services.Contracts.RoleService.DeactivateRole
{
    [DataContract]
    public class DeactivateRoleRequest
    {
        [DataMember]
        public int RoleId;
    }

    [DataContract]
    public class DeactivateRoleResponse
    {
        [DataMember]
        public RoleResult ResultCode;
    }
}
