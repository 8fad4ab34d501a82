using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Rights.Contracts {
  /// <summary>
  /// A definition guarded by a right.
  /// </summary>
  public interface IRightsConfigurable {
    /// <summary>
    /// Gets the right that guards the definition (none when it gives no right).
    /// </summary>
    DynamicValue<VersionId> Right { get; }
  }
}
