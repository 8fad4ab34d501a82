/*
 * Request for an account's primary profile within one application; the response's Profile stays
 * null when ProfileService finds none.
 */
using System.Runtime.Serialization;

namespace Role.Services.Contracts.ProfileService
{
    [DataContract]
    public class GetPrimaryAccountProfileRequest
    {
        [DataMember]
        public string AccountName { get; set; }

        [DataMember]
        public int ApplicationId { get; set; }
    }

    [DataContract]
    public class GetPrimaryAccountProfileResponse
    {
        [DataMember]
        public ServiceLayer.ProfileDT Profile { get; set; }
    }
}
