/*
 * Contracts for updating a role. The request identifies the role by Id and carries its new symbol,
 * name, description and one-character type, and the response returns a role result code.
 */
using System.Runtime.Serialization;

namespace Role.Services.Contracts.RoleService.UpdateRole
{
    [DataContract]
    public class UpdateRoleRequest
    {

        [DataMember]
        public string Symbol { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public char Type { get; set; }

        [DataMember]
        public int Id { get; set; }
    }

    [DataContract]
    public class UpdateRoleResponse
    {
        [DataMember]
        public RoleResult ResultCode { get; set; }
    }
}
