/*
 * Wraps an AuthenticationResult flags value and exposes a Success boolean derived from it.
 */
using System.Runtime.Serialization;
using Account.ServiceLayer.DataTransfer;

namespace Account.Services.Contracts.AuthenticateService
{
    [DataContract]
    public class AuthenticateResponse
    {
        /// <summary>
        /// Success is computed from the Success bit of Result. The empty setter exists so the
        /// serializer can treat the property as a data member, and any incoming value is discarded.
        /// </summary>
        [DataMember(Order = 2, IsRequired = true)]
        public bool Success
        {
            get { return (Result & AuthenticationResult.Success) != AuthenticationResult.None; }
            private set { }
        }

        /// <summary>
        /// EmitDefaultValue = false omits Result from the message when it holds the enum's default
        /// value, and Order = 1 puts it ahead of Success.
        /// </summary>
        [DataMember(Order = 1, IsRequired = false,EmitDefaultValue = false)]
        public AuthenticationResult Result { get; set; }

        public AuthenticateResponse(AuthenticationResult a_result)
        {
            Result = a_result;
        }
    }
}
