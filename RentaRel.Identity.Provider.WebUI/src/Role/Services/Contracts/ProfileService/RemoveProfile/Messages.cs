/*
 * Request to remove a profile by id, answered with a profile result code exposed as a public
 * field.
 */
using System.Runtime.Serialization;

namespace Role.Services.Contracts.ProfileService.RemoveProfile
{
    [DataContract]
    public class RemoveProfileRequest
    {
        [DataMember]
        public int ProfileId { get; set; }
    }

    [DataContract]
    public class RemoveProfileResponse
    {
        [DataMember]
        public ProfileResult ResultCode;
    }
}
