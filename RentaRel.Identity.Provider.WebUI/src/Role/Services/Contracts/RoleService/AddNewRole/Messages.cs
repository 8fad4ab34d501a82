/*
 * Contracts for adding a role. The request gives a name, symbol, description and a one-character
 * type, and the response returns the new role with a role result code.
 */
using System.Runtime.Serialization;

namespace Role.Services.Contracts.RoleService.AddNewRole
{
    [DataContract]
    public class AddNewRoleRequest
    {

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Symbol { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// GetRolesResponse compares this character against the group type code.
        /// </summary>
        [DataMember]
        public char Type { get; set; }
    }

    [DataContract]
    public class AddNewRoleResponse
    {

        [DataMember]
        public ServiceLayer.RoleDT NewRole { get; set; }

        [DataMember]
        public RoleResult ResultCode { get; set; }

    }
}
