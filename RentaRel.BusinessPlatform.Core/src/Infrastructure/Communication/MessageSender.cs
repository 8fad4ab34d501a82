using System;
using RentaRel.BusinessPlatform.Core.Infrastructure.Configuration;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using ZeroMQ;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.Communication {
  /// <summary>
  /// Sends each message over a new socket connected to the component broker, so that a response can only reach
  /// the caller that waits for it.
  /// </summary>
  public sealed class MessageSender : IMessageSender {
    #region Fields

    private readonly ZmqContext m_context;
    private readonly IComponentConfiguration m_configuration;

    #endregion

    public MessageSender(ZmqContext a_context, IComponentConfiguration a_configuration) {
      m_context = a_context;
      m_configuration = a_configuration;
    }

    #region IMessageSender Members

    public void SendMessage<TResponse>(Message a_message, Action<TResponse> a_onResponse, Action<Message> a_onTimeout) where TResponse : Message {
      using (var socket = m_context.CreateInternalSocket(SocketType.DEALER, ComponentBroker.Name)) {
        socket.SendEnvelope(new Envelope(a_message));

        // Responses of another type are skipped; the wait ends at the request timeout (in seconds).
        var deadline = DateTime.UtcNow.AddSeconds(m_configuration.RequestTimeout);
        while (DateTime.UtcNow < deadline) {
          var envelope = socket.ReceiveEnvelope(deadline - DateTime.UtcNow);
          if (envelope?.Message is TResponse response) {
            a_onResponse(response);
            return;
          }
        }

        a_onTimeout?.Invoke(a_message);
      }
    }

    public void SendMessageAsync(Message a_message) {
      using (var socket = m_context.CreateInternalSocket(SocketType.DEALER, ComponentBroker.Name)) {
        socket.SendEnvelope(new Envelope(a_message));
      }
    }

    #endregion
  }
}
