// Stands in for VTS2.Core.Utils, helper extensions of the VTS2 engine.
using System.Collections.Generic;

namespace VTS2.Core.Utils {
  /// <summary>
  /// Dictionary helpers.
  /// </summary>
  public static class DictionaryExtensions {
    /// <summary>
    /// The value under <paramref name="a_key"/>, or the type's default when there is none.
    /// </summary>
    public static TValue GetIfPresent<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> a_items, TKey a_key) {
      TValue value;
      return a_items.TryGetValue(a_key, out value) ? value : default(TValue);
    }
  }
}
