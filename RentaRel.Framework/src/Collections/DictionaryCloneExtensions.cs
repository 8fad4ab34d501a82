using System.Collections.Generic;

namespace RentaRel.Framework
{
  /// <summary>
  /// Copying dictionaries.
  /// </summary>
  public static class DictionaryCloneExtensions
  {
    /// <summary>
    /// Gets a shallow copy of the dictionary (the same keys and values in a new dictionary).
    /// </summary>
    public static IDictionary<TKey, TValue> Clone<TKey, TValue>(this IDictionary<TKey, TValue> a_dictionary)
    {
      return new Dictionary<TKey, TValue>(a_dictionary);
    }
  }
}
