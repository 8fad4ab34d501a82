/*
 * Contracts for updating an existing profile. The request names the profile by id and carries its
 * new name, description, type and validity dates, with DateTo nullable. The response carries only
 * a profile result code.
 */
using System;
using System.Runtime.Serialization;
using Vip.DomainModel;

namespace Role.Services.Contracts.ProfileService.UpdateProfile
{
    [DataContract]
    public class UpdateProfileRequest
    {

        [DataMember]
        public int ProfileId { get; set; }

        [DataMember]
        public DateTime DateFrom { get; set; }

        [DataMember]
        public Vip.DomainModel.Role.ProfileType ProfileType { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public DateTime? DateTo { get; set; }
    }

    [DataContract]
    public class UpdateProfileResponse
    {
        [DataMember]
        public ProfileResult ResultCode { get; set; }
    }
}
