/*
 * Keeps the registered components in a concurrent dictionary keyed by each component's Address, so
 * several threads can register and remove components without a lock.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.Services {
  /// <summary>
  /// Keeps the registered components in memory; safe to use from several devices' threads.
  /// </summary>
  public sealed class RegisteredComponentsService : IRegisteredComponentsService {
    private readonly ConcurrentDictionary<string, ComponentInfo> m_components = new ConcurrentDictionary<string, ComponentInfo>();

    #region IRegisteredComponentsService Members

    /// <summary>
    /// Copies the values into an array, so callers enumerate a snapshot that later Register or
    /// Unregister calls do not change.
    /// </summary>
    public IEnumerable<ComponentInfo> Components => m_components.Values.ToArray();

    public void Register(ComponentInfo a_componentInfo) {
      m_components[a_componentInfo.Address] = a_componentInfo;
    }

    public void Unregister(ComponentInfo a_componentInfo) {
      // Matches by Address only, so any ComponentInfo with that Address removes the entry; an
      // address that is not registered is ignored.
      m_components.TryRemove(a_componentInfo.Address, out _);
    }

    #endregion
  }
}
