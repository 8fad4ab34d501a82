// Stands in for VTS2.Base.Utilities, helper extensions of the VTS2 engine.
using System;

namespace VTS2.Base.Utilities {
  /// <summary>
  /// Service lookup helpers.
  /// </summary>
  public static class ServiceExtensions {
    /// <summary>
    /// The service of type <paramref name="a_serviceType"/> from <paramref name="a_provider"/>,
    /// or the provider itself when it is of that type.
    /// </summary>
    public static object GetServiceH(this Type a_serviceType, IServiceProvider a_provider) {
      if (a_provider == null) {
        return null;
      }
      return a_serviceType.IsInstanceOfType(a_provider) ? a_provider : a_provider.GetService(a_serviceType);
    }
  }
}
