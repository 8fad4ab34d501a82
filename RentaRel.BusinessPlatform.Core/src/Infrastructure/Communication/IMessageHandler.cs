using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.Communication {
  /// <summary>
  /// Handles the envelopes of one message type that a device receives.
  /// </summary>
  public interface IMessageHandler {
    void Handle(Envelope envelope);
  }
}
