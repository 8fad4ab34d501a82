/*
 * Request for all roles assigned to one profile, by profile id.
 */
using System.Runtime.Serialization;

namespace Role.Services.Contracts.RoleService
{
    [DataContract]
    public class GetAllRoles4ProfileRequest
    {
        [DataMember]
        public int ProfileId { get; set; }
    }
}
