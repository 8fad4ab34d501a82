/*
 * Optional general and exception messages, serialized as a data contract in the order Message,
 * ExceptionMessage.
 */
using System.Runtime.Serialization;
using ServiceExceptionHandler.Fault;

namespace UserIntegration.Services.FaultContracts
{
    /// <summary>
    /// This fault would be logged and send to client
    /// </summary>
    public class UserIntegrationServiceFault : IFault
    {
        [DataMember(Name = "Message", IsRequired = false, Order = 0)]
        public string Message { get; set; }
        /// <summary>
        /// Backing field with no checks, so a null value is stored and returned as is.
        /// </summary>
        private string exceptionMessage;
        
        [DataMember(Name = "ExceptionMessage", IsRequired = false, Order = 1)]
        public string ExceptionMessage
        {
            get
            {
                return this.exceptionMessage;
            }
            set
            {
                this.exceptionMessage = value;
            }
        }
    }
}
