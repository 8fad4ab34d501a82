using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Lists.ControlDefinition {
  /// <summary>
  /// The definition of a list, as stored in the version server.
  /// </summary>
  public class ListDefinition : IRightsConfigurable {
    /// <summary>
    /// Gets or sets the right that guards the list.
    /// </summary>
    public DynamicValue<VersionId> Right { get; set; }
  }
}
