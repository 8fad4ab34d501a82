/*
 * Request to remove a role by id, and a response carrying a role result code.
 */
using System.Runtime.Serialization;

namespace Role.Services.Contracts.RoleService.RemoveRole
{
    public class RemoveRoleRequest
    {
        public int RoleId { get; set; }
    }

    [DataContract]
    public class RemoveRoleResponse
    {
        [DataMember]
        public RoleResult ResultCode { get; set; }
    }
}
