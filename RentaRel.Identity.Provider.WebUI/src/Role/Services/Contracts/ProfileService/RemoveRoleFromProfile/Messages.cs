/*
 * Request to detach a role from a profile, identified by both ids, with a profile result code as
 * the response.
 */
using System.Runtime.Serialization;

namespace Role.Services.Contracts.ProfileService.RemoveRoleFromProfile
{
    [DataContract]
    public class RemoveRoleFromProfileRequest
    {
        [DataMember]
        public int RoleId { get; set; }

        [DataMember]
        public int ProfileId { get; set; }
    }

    [DataContract]
    public class RemoveRoleFromProfileResponse
    {
        [DataMember]
        public ProfileResult ResultCode { get; set; }
    }
}
