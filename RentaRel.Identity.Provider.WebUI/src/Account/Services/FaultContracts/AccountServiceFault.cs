/*
 * Defines fault payloads for the account and authentication services, each with a message and an
 * exception message. Order places Message first, and IsRequired = false lets either be missing.
 */
using System.Runtime.Serialization;
using ServiceExceptionHandler.Fault;

namespace Account.Services.FaultContracts
{
    public class AccountServiceFault : IFault
    {
        [DataMember(Name = "Message", IsRequired = false, Order = 0)]
        public string Message { get; set; }

        /// <summary>
        /// Backing field for ExceptionMessage; the property only reads and writes it.
        /// </summary>
        private string exceptionMessage;

        [DataMember(Name = "ExceptionMessage", IsRequired = false, Order = 1)]
        public string ExceptionMessage
        {
            get { return exceptionMessage; }
            set { exceptionMessage = value; }
        }
    }

    public class AuthenticateServiceFault : IFault
    {
        [DataMember(Name = "Message", IsRequired = false, Order = 0)]
        public string Message { get; set; }

        /// <summary>
        /// Backing field for ExceptionMessage in the authentication fault, with the same plain get
        /// and set.
        /// </summary>
        private string exceptionMessage;

        [DataMember(Name = "ExceptionMessage", IsRequired = false, Order = 1)]
        public string ExceptionMessage
        {
            get { return exceptionMessage; }
            set { exceptionMessage = value; }
        }
    }
}
