using System;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions {
  /// <summary>
  /// A message carried between the platform's components inside an <see cref="Envelope"/>. Messages travel as
  /// binary-serialized objects, so every message type is marked <see cref="SerializableAttribute"/>.
  /// </summary>
  [Serializable]
  public abstract class Message {
    /// <summary>
    /// Gets the name of the message type; subclasses append their data to it.
    /// </summary>
    public override string ToString() {
      return GetType().Name;
    }
  }
}
