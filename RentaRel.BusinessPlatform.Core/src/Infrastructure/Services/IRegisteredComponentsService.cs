using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.Services {
  /// <summary>
  /// The components registered with the services host, by address.
  /// </summary>
  public interface IRegisteredComponentsService {
    /// <summary>
    /// Gets the components registered now.
    /// </summary>
    IEnumerable<ComponentInfo> Components { get; }

    /// <summary>
    /// Adds a component; one registered again under the same address replaces the earlier entry.
    /// </summary>
    void Register(ComponentInfo a_componentInfo);

    /// <summary>
    /// Removes the component of the address.
    /// </summary>
    void Unregister(ComponentInfo a_componentInfo);
  }
}
