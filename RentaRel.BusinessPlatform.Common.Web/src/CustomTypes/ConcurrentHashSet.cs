/*
 * Thread-safe set built on a ConcurrentDictionary whose values are the entry count at the moment
 * of adding. Adding an existing item is ignored, and removing a missing one does nothing.
 */
using System.Collections.Concurrent;
using System.Linq;

namespace RentaRel.BusinessPlatform.Common.Web.CustomTypes
{
    public class ConcurrentHashSet<T>
    {
        readonly ConcurrentDictionary<T, int> _concurrentDictionary = new ConcurrentDictionary<T, int>();
        public void Add(T value)
        {
            _concurrentDictionary.TryAdd(value, _concurrentDictionary.Count);
        }

        public void Remove(T value)
        {
            int temp;
            _concurrentDictionary.TryRemove(value, out temp);
        }

        public T[] GetValues()
        {
            // Sorts by the stored count and returns the keys as a snapshot array.
            var values = _concurrentDictionary.OrderBy(item => item.Value).Select(item => item.Key);
            return values.ToArray();
        }
    }
}
