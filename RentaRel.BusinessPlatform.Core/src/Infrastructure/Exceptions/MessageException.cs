using System;
using System.Runtime.Serialization;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.Exceptions {
  /// <summary>
  /// An error about a message sent through the load-balanced network; it names the message.
  /// </summary>
  [Serializable]
  public abstract class MessageException : Exception {
    protected MessageException(Message a_message)
      : this(a_message, string.Format("Message {0} failed.", a_message)) { }

    protected MessageException(Message a_message, string a_error)
      : base(a_error) {
      MessageDescription = a_message?.ToString();
    }

    protected MessageException(SerializationInfo a_info, StreamingContext a_context)
      : base(a_info, a_context) {
      MessageDescription = a_info.GetString("MessageDescription");
    }

    /// <summary>
    /// Gets the description of the message the error is about.
    /// </summary>
    public string MessageDescription { get; private set; }

    public override void GetObjectData(SerializationInfo a_info, StreamingContext a_context) {
      base.GetObjectData(a_info, a_context);
      a_info.AddValue("MessageDescription", MessageDescription);
    }
  }
}
