// Stand-in for the mappings engine (MappingsMechanismBLL, not in the tree).
using System;
using System.Collections.Generic;
using System.Linq;

namespace MappingsMechanismBLL.Utils
{
  /// <summary>
  /// Helpers of the mappings engine.
  /// </summary>
  public static class MappingsExtensions
  {
    /// <summary>
    /// Gets the nullable form of a value type; other types are returned as they are.
    /// </summary>
    public static Type MakeNullableType(this Type a_type)
    {
      return a_type.IsValueType && Nullable.GetUnderlyingType(a_type) == null ? typeof(Nullable<>).MakeGenericType(a_type) : a_type;
    }
  }
}
