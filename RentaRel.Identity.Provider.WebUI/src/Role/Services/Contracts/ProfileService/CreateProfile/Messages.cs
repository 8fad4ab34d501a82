/*
 * Contracts for creating a profile. The request carries the name, description, type, validity
 * dates, owning application and account, and the response returns the created profile together
 * with a result code.
 */
using System;
using System.Runtime.Serialization;
using Vip.DomainModel;

namespace Role.Services.Contracts.ProfileService.CreateProfile
{
    [DataContract]
    public class CreateProfileRequest
    {
        [DataMember]
        public string Name { get; set; }    
    
        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public Vip.DomainModel.Role.ProfileType ProfileType { get; set; }

        [DataMember]
        public DateTime DateFrom { get; set; }

        /// <summary>
        /// DateTo is nullable, unlike DateFrom, so a request may omit the end of the period.
        /// </summary>
        [DataMember]
        public DateTime? DateTo { get; set; }

        [DataMember]
        public int ApplicationId { get; set; }

        [DataMember]
        public int AccountId { get; set; }        
    }
    
    [DataContract]
    public class CreateProfileResponse
    {
        [DataMember]
        public ServiceLayer.ProfileDT CreatedProfile { get; set; }
        
        [DataMember]
        public ProfileResult ResultCode { get; set; }
    }
}
