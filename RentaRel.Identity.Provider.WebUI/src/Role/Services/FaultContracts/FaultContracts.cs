/*
 * Fault payloads for the profile and role services. Each carries an optional message and an
 * optional exception message, serialized in that order. The two classes have the same shape, and
 * ProfileService declares ProfileServiceFault as its fault type.
 */
using System.Runtime.Serialization;
using ServiceExceptionHandler.Fault;

namespace Role.Services.FaultContracts
{
    public class ProfileServiceFault : IFault
    {
        [DataMember(Name = "Message", IsRequired = false, Order = 0)]
        public string Message { get; set; }

        [DataMember(Name = "ExceptionMessage", IsRequired = false, Order = 1)]
        public string ExceptionMessage
        {
            get
            {
                return exceptionMessage;
            }
            set
            {
                exceptionMessage = value;
            }
        }

        /// <summary>
        /// Backing field for ExceptionMessage; the property adds no logic around it.
        /// </summary>
        private string exceptionMessage;
    }

    public class RoleServiceFault : IFault
    {
        [DataMember(Name = "Message", IsRequired = false, Order = 0)]
        public string Message { get; set; }

        [DataMember(Name = "ExceptionMessage", IsRequired = false, Order = 1)]
        public string ExceptionMessage
        {
            get
            {
                return exceptionMessage;
            }
            set
            {
                exceptionMessage = value;
            }
        }

        /// <summary>
        /// Backing field for ExceptionMessage, kept the same as in ProfileServiceFault.
        /// </summary>
        private string exceptionMessage;
    }
}
