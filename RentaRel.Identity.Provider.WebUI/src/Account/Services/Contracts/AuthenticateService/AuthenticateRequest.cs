/*
 * Carries login credentials and an optional application id; when ApplicationId is set,
 * Authenticate also checks application access and profiles.
 */
using System;
using System.Runtime.Serialization;

namespace Account.Services.Contracts.AuthenticateService
{
    [DataContract]
    public class AuthenticateRequest
    {
        [DataMember]
        public string Login { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public int? ApplicationId { get; set; }
    }
}
