/*
 * Fault payload for the hierarchy integration service, carrying a message and an exception message
 * as optional data members serialized in that order.
 */
using System.Runtime.Serialization;
using ServiceExceptionHandler.Fault;

namespace HierarchyToApplicationIntegration.Services.FaultContracts
{
    public class HierarchyToApplicationIntegrationServicesFault : IFault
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
}
