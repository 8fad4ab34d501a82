/*
 * Fault payload for application services, with an optional Message serialized first and an
 * optional ExceptionMessage second.
 */
using System.Runtime.Serialization;
using ServiceExceptionHandler.Fault;

namespace Application.Services.FaultContracts
{
    public class ApplicationServicesFault : IFault
    {
        [DataMember(Name = "Message", IsRequired = false, Order = 0)]
        public string Message { get; set; }

        private string exceptionMessage;

        [DataMember(Name = "ExceptionMessage", IsRequired = false, Order = 1)]
        public string ExceptionMessage
        {
            get { return exceptionMessage; }
            set { exceptionMessage = value; }
        }
    }
}
