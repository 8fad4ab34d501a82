using System;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.Communication {
  /// <summary>
  /// Sends messages from this component to the services host through the component broker.
  /// </summary>
  public interface IMessageSender {
    /// <summary>
    /// Sends a message and waits for its response: <paramref name="a_onResponse"/> gets a response of the
    /// expected type; <paramref name="a_onTimeout"/> is called with the message sent when none comes in time.
    /// </summary>
    void SendMessage<TResponse>(Message a_message, Action<TResponse> a_onResponse, Action<Message> a_onTimeout) where TResponse : Message;

    /// <summary>
    /// Sends a message without waiting for a response.
    /// </summary>
    void SendMessageAsync(Message a_message);
  }
}
