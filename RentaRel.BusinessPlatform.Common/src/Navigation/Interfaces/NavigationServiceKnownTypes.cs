using System;
using System.Collections.Generic;
using System.Reflection;

namespace RentaRel.BusinessPlatform.Common.Navigation.Interfaces {
  /// <summary>
  /// The navigation data types the navigation services send, as known types of their contracts.
  /// </summary>
  public static class NavigationServiceKnownTypes {
    private static readonly HashSet<Type> Sm_types = new HashSet<Type>();

    /// <summary>
    /// Adds types; a type added again is kept once.
    /// </summary>
    public static void RegisterKnownTypes(params Type[] a_types) {
      lock (Sm_types) {
        foreach (var type in a_types)
          Sm_types.Add(type);
      }
    }

    /// <summary>
    /// Gets the known types (the form a ServiceKnownType attribute's method takes).
    /// </summary>
    public static IEnumerable<Type> GetKnownTypes(ICustomAttributeProvider a_provider) {
      lock (Sm_types)
        return new List<Type>(Sm_types);
    }
  }
}
