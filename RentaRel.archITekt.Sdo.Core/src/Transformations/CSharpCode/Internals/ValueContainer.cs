/*
 * Mutable struct that records a value and whether it was set. SetAndGet stores the value and
 * returns it in one expression.
 */
using System.Runtime.CompilerServices;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Internals
{
  public struct ValueContainer<T>
  {
    /// <summary>
    /// Because this is a struct, SetAndGet changes only the copy it is called on, so the container
    /// must be held in a field or variable.
    /// </summary>
    public bool IsSet { get; private set; }
    public T Value { get; private set; }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public T SetAndGet(T value)
    {
      Value = value;
      IsSet = true;
      return value;
    }
  }
}
