using System.Collections;
using System.Collections.Generic;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
#pragma warning disable C0103

  /// <summary>
  /// Structural equality comparer.
  /// </summary>
  /// <typeparam name="T">The type.</typeparam>
  public class StructuralEqualityComparer<T> : IEqualityComparer<T>
  {
    /// <summary>
    /// Default instance of the comparer.
    /// </summary>
    public static StructuralEqualityComparer<T> Default { get; } = new StructuralEqualityComparer<T>();

    /// <inheritdoc />
    public bool Equals(T x, T y)
    {
      return StructuralComparisons.StructuralEqualityComparer.Equals(x, y);
    }

    /// <inheritdoc />
    public int GetHashCode(T obj)
    {
      return StructuralComparisons.StructuralEqualityComparer.GetHashCode(obj);
    }
  }
}
