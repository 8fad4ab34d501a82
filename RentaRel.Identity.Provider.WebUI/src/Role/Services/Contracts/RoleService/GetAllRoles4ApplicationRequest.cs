/*
 * Request for all roles of one application, by application id.
 */
using System.Runtime.Serialization;

namespace Role.Services.Contracts.RoleService
{
    [DataContract]
    public class GetAllRoles4ApplicationRequest
    {
        [DataMember]
        public int AppId { get; set; }
    }
}
