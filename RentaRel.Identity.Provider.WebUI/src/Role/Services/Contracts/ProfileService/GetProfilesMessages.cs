/*
 * Request for profiles filtered by application id and account name, answered with the list that
 * ProfileService.GetAllProfiles builds.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Role.Services.Contracts.ProfileService
{
    [DataContract]
    public class GetProfilesRequest
    {
        [DataMember]
        public int AppId { get; set; }

        [DataMember]
        public string AccountName { get; set; }
    }

    [DataContract]
    public class GetProfilesResponse
    {
        [DataMember]
        public List<ServiceLayer.ProfileDT> Profiles { get; set; }
    }
}
