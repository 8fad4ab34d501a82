/*
 * Walks an object and, recursively, the items of any IEnumerable it holds, yielding each object in
 * depth-first pre-order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
  internal static class Traversing
  {
    public static IEnumerable<object> YieldAll(object root)
    {
      return Traversing.YieldAllInternal(root, new HashSet<object>());
    }

    private static IEnumerable<object> YieldAllInternal(object root, ICollection<object> lookup)
    {
      // The shared visited set stops cycles and yields equal objects once. Strings are enumerable,
      // so their characters are yielded too.
      if (lookup.Contains(root))
        yield break;
      yield return root;
      lookup.Add(root);

      foreach (object obj in ((root as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
          .SelectMany<object, object>(i => Traversing.YieldAllInternal(i, lookup)))
        yield return obj;
    }
  }
}
