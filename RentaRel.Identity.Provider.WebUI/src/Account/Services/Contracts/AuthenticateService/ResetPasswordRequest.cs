/*
 * Carries a login, a new password and an optional expiry; unlike ChangePasswordRequest, it has no
 * old password.
 */
using System;
using System.Runtime.Serialization;

namespace Account.Services.Contracts.AuthenticateService
{
    [DataContract]
    public class ResetPasswordRequest
    {
        [DataMember]
        public string NewPassword { get; set; }

        [DataMember]
        public string Login { get; set; }

        [DataMember]
        public DateTime? ExpirationDate { get; set; }
    }
}
