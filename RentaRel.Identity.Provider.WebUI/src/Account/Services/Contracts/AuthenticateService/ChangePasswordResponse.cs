/*
 * Reports a password change result as a flag plus localized error messages appended by the
 * service's event handlers.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Account.Services.Contracts.AuthenticateService
{
    [DataContract]
    public class ChangePasswordResponse
    {
        [DataMember]
        public bool Success { get; set; }

        [DataMember]
        public List<string> ErrorMessages { get; set; } = new List<string>();
    }
}
