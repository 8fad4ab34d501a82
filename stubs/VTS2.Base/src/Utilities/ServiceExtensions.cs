// Stands in for VTS2.Base.Utilities, helper extensions of the VTS2 engine.
using System;

namespace VTS2.Base.Utilities {
  /// <summary>
  /// Service lookup helpers.
  /// </summary>
  public static class ServiceExtensions {
    /// <summary>
    /// The service of type <paramref name="a_serviceType"/> from the first of <paramref name="a_providers"/> that
    /// gives one (a provider of that type gives itself); null when none does.
    /// </summary>
    public static object GetServiceH(this Type a_serviceType, params IServiceProvider[] a_providers) {
      foreach (var provider in a_providers) {
        var service = provider == null ? null : a_serviceType.IsInstanceOfType(provider) ? provider : provider.GetService(a_serviceType);
        if (service != null) {
          return service;
        }
      }
      return null;
    }
  }
}
