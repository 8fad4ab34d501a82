/*
 * Fault payload with a general message and an exception message; the DataMember orders put Message
 * first, and neither member is required.
 */
using System.Runtime.Serialization;
using ServiceExceptionHandler.Fault;

namespace Attribute.Services.FaultContracts
{
	public class AttributeServiceFault : IFault
	{
		/// <summary>
		/// Backing field for ExceptionMessage; the property reads and writes it directly, with no
		/// checks.
		/// </summary>
		private string exceptionMessage;

		/// <summary>
		/// Gets or sets the message.
		/// </summary>
		/// <value>The message.</value>
		[DataMember(Name = "Message", IsRequired = false, Order = 0)]
		public string Message { get; set; }

		/// <summary>
		/// Gets or sets the exception message.
		/// </summary>
		/// <value>The exception message.</value>
		[DataMember(Name = "ExceptionMessage", IsRequired = false, Order = 1)]
		public string ExceptionMessage
		{
			get { return exceptionMessage; }
			set { exceptionMessage = value; }
		}
	}
}
