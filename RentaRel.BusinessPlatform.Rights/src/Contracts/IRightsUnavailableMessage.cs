using RentaRel.BusinessPlatform.Common.DynamicValues;

namespace RentaRel.BusinessPlatform.Rights.Contracts {
  /// <summary>
  /// A definition guarded by a right that names its own message for a user without the right.
  /// </summary>
  public interface IRightsUnavailableMessage {
    DynamicValue<string> RightsUnavailableMessage { get; }
  }
}
