/*
 * Serializable exceptions for NLB messaging. Most derive from MessageException and carry the
 * offending Message with an optional error text; the address and port exceptions derive directly
 * from Exception. Types with an extra property write it in GetObjectData and read it back in the
 * serialization constructor under the same key, so the two keys must stay identical.
 */
using System;
using System.Runtime.Serialization;

using RentaRel.BusinessPlatform.Core.Infrastructure.Exceptions;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.Framework.Exceptions.Formatter;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Exceptions
{
	/// <summary>
	/// Carries only the Message; there is no constructor taking error text.
	/// </summary>
	[Serializable]
	public sealed class InvalidMessageTypeException : MessageException
	{
		public InvalidMessageTypeException(Message a_message)
			: base(a_message)
		{
		}

		public InvalidMessageTypeException(SerializationInfo a_info, StreamingContext a_context)
			: base(a_info, a_context)
		{
		}
	}

	[Serializable]
	public sealed class DisconnectedMessageException : MessageException
	{
		public DisconnectedMessageException(Message a_message, string a_error)
			: base(a_message, a_error)
		{
		}

		public DisconnectedMessageException(SerializationInfo a_info, StreamingContext a_context)
			: base(a_info, a_context)
		{
		}
	}

	[Serializable]
	public sealed class InvalidTaskMessageException : MessageException
	{
		public InvalidTaskMessageException(Message a_message, string a_error)
			: base(a_message, a_error)
		{
		}

		public InvalidTaskMessageException(SerializationInfo a_info, StreamingContext a_context)
			: base(a_info, a_context)
		{
		}
	}

	[Serializable]
	public sealed class TimeoutMessageException : MessageException
	{
		/// <summary>
		/// TimeoutMessageException alone offers both a message-only and a message-with-error
		/// constructor.
		/// </summary>
		public TimeoutMessageException(Message a_message)
			: base(a_message)
		{
		}

		public TimeoutMessageException(Message a_message, string a_error)
			: base(a_message, a_error)
		{
		}

		public TimeoutMessageException(SerializationInfo a_info, StreamingContext a_context)
			: base(a_info, a_context)
		{
		}
	}

	[Serializable]
	public sealed class InvalidNLBAddressException : Exception
	{
		/// <summary>
		/// Holds the address passed to the constructor; serialized under the "Address" key.
		/// </summary>
		public string Address
		{
			get;
			private set;
		}

		public InvalidNLBAddressException(string a_errorMessage, string a_address)
			: base(a_errorMessage)
		{
			Address = a_address;
		}

		public InvalidNLBAddressException(SerializationInfo a_info, StreamingContext a_context)
			: base(a_info, a_context)
		{
			// Reads the key written by GetObjectData; a stream without it makes GetString throw.
			Address = a_info.GetString("Address");
		}

		public override void GetObjectData(SerializationInfo a_info, StreamingContext a_context)
		{
			base.GetObjectData(a_info, a_context);
			a_info.AddValue("Address", Address);
		}

		/// <summary>
		/// Formats through the framework's Format extension instead of the default Exception text.
		/// </summary>
		public override string ToString()
		{
			return this.Format();
		}
	}

	[Serializable]
	public sealed class InvalidNLBPortException : Exception
	{
		public int Port
		{
			get;
			private set;
		}

		public InvalidNLBPortException(string a_errorMessage, int a_port)
			: base(a_errorMessage)
		{
			Port = a_port;
		}

		public InvalidNLBPortException(SerializationInfo a_info, StreamingContext a_context)
			: base(a_info, a_context)
		{
			// GetInt32 matches the int written by GetObjectData under "Port".
			Port = a_info.GetInt32("Port");
		}

		public override void GetObjectData(SerializationInfo a_info, StreamingContext a_context)
		{
			base.GetObjectData(a_info, a_context);
			a_info.AddValue("Port", Port);
		}

		public override string ToString()
		{
			return this.Format();
		}
	}

	[Serializable]
	public sealed class SaveTaskException : MessageException
	{
		public int ActiveTask
		{
			get;
			private set;
		}

		/// <summary>
		/// The text comes first here but is passed to the base after the task message, matching the
		/// (message, error) order used by the other MessageException types in this file.
		/// </summary>
		public SaveTaskException(string a_message, TaskMessage a_taskMessage, int a_activeTask)
			: base(a_taskMessage, a_message)
		{
			ActiveTask = a_activeTask;
		}

		public SaveTaskException(SerializationInfo a_info, StreamingContext a_context)
			: base(a_info, a_context)
		{
			ActiveTask = a_info.GetInt32("ActiveTask");
		}

		public override void GetObjectData(SerializationInfo a_info, StreamingContext a_context)
		{
			base.GetObjectData(a_info, a_context);
			// Stored so that the serialization constructor above restores ActiveTask.
			a_info.AddValue("ActiveTask", ActiveTask);
		}
	}
}
