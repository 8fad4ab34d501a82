/*
 * Request for one profile by id, and a response holding that profile.
 */
using System.Runtime.Serialization;

namespace Role.Services.Contracts.ProfileService.GetProfile
{
    [DataContract]
    public class GetProfileRequest
    {
        [DataMember]
        public int ProfileId { get; set; }
    }

    [DataContract]
    public class GetProfileResponse
    {
        [DataMember]
        public ServiceLayer.ProfileDT Profile { get; set; }
    }
}
