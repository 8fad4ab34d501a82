using System;

namespace RentaRel.BusinessPlatform.Rights.Contracts {
  /// <summary>
  /// The rights service as seen by the applications.
  /// </summary>
  public interface IRightsClient {
    /// <summary>
    /// Gets the right that guards an item published by an external rights service.
    /// </summary>
    /// <param name="a_serviceId">The id of the <see cref="IRightsExternalService"/> that publishes the item.</param>
    /// <param name="a_key">The item's key.</param>
    Guid GetRight(Guid a_serviceId, string a_key);

    /// <summary>
    /// Tells whether the current user has the right.
    /// </summary>
    bool CheckRights(Guid a_right);
  }
}
