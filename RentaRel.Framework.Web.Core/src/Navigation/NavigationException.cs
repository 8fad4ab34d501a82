/*
 * Serializable exception type for navigation errors, offering the usual constructors: none,
 * message, message with inner exception, and the protected serialization constructor.
 */
using System;

namespace RentaRel.Framework.Web.Core.Navigation
{
	[Serializable()]
	public class NavigationException : Exception
	{
		public NavigationException(String a_message, Exception a_inner) : base(a_message, a_inner) { }

		protected NavigationException(System.Runtime.Serialization.SerializationInfo a_info, System.Runtime.Serialization.StreamingContext a_context) : base(a_info, a_context) { }

		public NavigationException(String a_message) : base(a_message) { }

		public NavigationException() { }
	}
}
