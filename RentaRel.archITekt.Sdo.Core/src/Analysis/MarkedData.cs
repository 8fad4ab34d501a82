/*
 * Wraps a value with a Marked flag that only code in this assembly can set, and Unwrap projects
 * the wrapped values back out.
 */
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.archITekt.Sdo.Core.Analysis
{
  public class MarkedData<T>
  {
    public MarkedData(T data)
    {
      Data = data;
    }

    public bool Marked { get; internal set; }

    public T Data { get; }
  }

  public static class MarkedDataExtensions
  {
    public static IEnumerable<T> Unwrap<T>(this IEnumerable<MarkedData<T>> values)
    {
      return values.Select(i => i.Data);
    }
  }
}
