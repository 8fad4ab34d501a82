/*
 * Fault payload named as FaultType by ProfileToHierarchyServices' ErrorServiceBehavior. It carries
 * an optional message and an optional exception message, serialized in that order.
 */
using System.Runtime.Serialization;
using ServiceExceptionHandler.Fault;

namespace ProfileToHierarchy.Services.FaultContracts
{
	public class ProfileToHierarchyServicesFault : IFault
	{
		[DataMember( Name = "Message", IsRequired = false, Order = 0 )]
		public string Message { get; set; }

		private string exceptionMessage;
		[DataMember( Name = "ExceptionMessage", IsRequired = false, Order = 1 )]
		public string ExceptionMessage { get { return exceptionMessage; } set { exceptionMessage = value; } }
	}
}
