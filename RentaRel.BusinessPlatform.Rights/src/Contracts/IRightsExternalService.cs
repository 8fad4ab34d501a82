using System;
using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Rights.Contracts {
  /// <summary>
  /// Publishes a set of items from outside the rights service (e.g. special pages) so that rights
  /// can be given to them.
  /// </summary>
  public interface IRightsExternalService {
    /// <summary>
    /// Gets the description of the set.
    /// </summary>
    string Description { get; }

    /// <summary>
    /// Gets the id of the set.
    /// </summary>
    Guid Id { get; }

    /// <summary>
    /// Gets the items.
    /// </summary>
    IEnumerable<ExternalRight> Items { get; }

    /// <summary>
    /// Gets the name of the set.
    /// </summary>
    string Name { get; }
  }
}
