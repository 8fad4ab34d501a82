namespace RentaRel.BusinessPlatform.Core.Infrastructure.Communication.Messages {
  /// <summary>
  /// Marks the messages that keep the connection between a component and the services host (registration and
  /// heartbeats), as opposed to the messages carrying work.
  /// </summary>
  public interface IConfigurationMessage {
  }
}
