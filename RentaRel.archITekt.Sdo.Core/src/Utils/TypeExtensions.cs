/*
 * Tells whether a type accepts null: true for string or int?, false for int.
 */
using System;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
  internal static class TypeExtensions
  {
    public static bool CanStoreNull(this Type type)
    {
      return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
    }
  }
}
