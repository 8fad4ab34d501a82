/*
 * Caches factory-built values per key, with lock-free reads and creation under a lock. Each insert
 * copies the dictionary and swaps the field to the new copy. A reader outside the lock therefore
 * only sees a fully built dictionary.
 */
using System;
using System.Collections.Generic;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
	public class ConcurrentLookup<TKey, TValue> where
		TValue : class
	{
		private readonly Func<TKey, TValue> _valueFactory;
		private readonly object _lock = new object();
		private Dictionary<TKey, TValue> _values = new Dictionary<TKey, TValue>();

		public ConcurrentLookup(Func<TKey, TValue> valueFactory)
		{
			_valueFactory = valueFactory;
		}

		public TValue Get(TKey key)
		{
			var value = _values.GetIfPresent(key);
			if (value != null) return value;

			lock (_lock)
			{
				// Another thread may have stored the key between the first read and taking the
				// lock. This second check keeps the factory from running again for a key that
				// already has a non-null value.
				var doubleCheckVal = _values.GetIfPresent(key);
				if (doubleCheckVal != null) return doubleCheckVal;

				var newItem = _valueFactory(key);
				_values = new Dictionary<TKey, TValue>(_values) { { key, newItem } };
				return newItem;
			}
		}
	}
}
