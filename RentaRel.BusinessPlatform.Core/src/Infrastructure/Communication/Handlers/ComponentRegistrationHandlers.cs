/*
 * Keeps the registered-components service in step with the component messages: each handler casts
 * the envelope's message to its own message type and passes that message's ComponentInfo to
 * Register or Unregister. The cast holds only when the handler is registered in a SubscriberDevice
 * for exactly that message type. Any other message would throw InvalidCastException, which
 * SubscriberDevice.Dispatch logs before its loop goes on.
 */
using RentaRel.BusinessPlatform.Core.Infrastructure.Communication.Messages;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.Communication.Handlers {
  /// <summary>
  /// Adds a registering component to the registered components.
  /// </summary>
  public sealed class RegisterComponentMessageHandler : IMessageHandler {
    private readonly IRegisteredComponentsService m_registeredComponentsService;

    public RegisterComponentMessageHandler(IRegisteredComponentsService a_registeredComponentsService) {
      m_registeredComponentsService = a_registeredComponentsService;
    }

    public void Handle(Envelope envelope) {
      m_registeredComponentsService.Register(((RegisterComponentMessage)envelope.Message).ComponentInfo);
    }
  }

  /// <summary>
  /// Removes an unregistering component from the registered components.
  /// </summary>
  public sealed class UnregisterComponentMessageHandler : IMessageHandler {
    private readonly IRegisteredComponentsService m_registeredComponentsService;

    public UnregisterComponentMessageHandler(IRegisteredComponentsService a_registeredComponentsService) {
      m_registeredComponentsService = a_registeredComponentsService;
    }

    public void Handle(Envelope envelope) {
      m_registeredComponentsService.Unregister(((UnregisterComponentMessage)envelope.Message).ComponentInfo);
    }
  }

  /// <summary>
  /// Removes a component whose connection was lost from the registered components.
  /// </summary>
  public sealed class ComponentDisconnectedMessageHandler : IMessageHandler {
    private readonly IRegisteredComponentsService m_registeredComponentsService;

    public ComponentDisconnectedMessageHandler(IRegisteredComponentsService a_registeredComponentsService) {
      m_registeredComponentsService = a_registeredComponentsService;
    }

    /// <summary>
    /// A connection loss on a component concerns the services host, not a registered component, so
    /// the message may carry no ComponentInfo.
    /// </summary>
    public void Handle(Envelope envelope) {
      var componentInfo = ((ComponentDisconnectedMessage)envelope.Message).ComponentInfo;
      // A null ComponentInfo is skipped and never passed to Unregister.
      if (componentInfo != null)
        m_registeredComponentsService.Unregister(componentInfo);
    }
  }
}
