/*
 * Request naming a profile and a role to attach to it, and a response reporting the outcome as a
 * profile result code.
 */
using System.Runtime.Serialization;

namespace Role.Services.Contracts.ProfileService.AddRoleToProfile
{
    [DataContract]
    public class AddRoleToProfileRequest
    {
        [DataMember]
        public int ProfileId { get; set; }

        [DataMember]
        public int RoleId { get; set; }

    }

    [DataContract]
    public class AddRoleToProfileResponse
    {
        [DataMember]
        public ProfileResult ResultCode { get; set; }
    }
}
