/*
 * Extension helpers over sequences, lists, sets, stacks and dictionaries, each independent and
 * with no shared state. The "As" helpers return the input instance itself when it already has the
 * wanted type, and copy into a new List or HashSet only otherwise. A caller may therefore get back
 * its own mutable collection. DistinctBy and ConcatOne are deferred, while IntersectAll, MaxWhere
 * and the copying helpers enumerate their input when called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
	internal static class CollectionExtensions
	{
		/// <summary>
		/// The Stack constructor pushes items in enumeration order, so the last item ends on top:
		/// [1, 2, 3] pops 3 first.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Stack<T> ToStack<T>(this IEnumerable<T> values) =>
			new Stack<T>(values);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static IEnumerable<T> ConcatOne<T>(this IEnumerable<T> values, T value) =>
			values.Concat(new[] {value});

		/// <summary>
		/// A HashSet input is returned as is; otherwise the copy uses the default comparer and
		/// drops duplicates.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static HashSet<T> AsHashSet<T>(this IEnumerable<T> values) =>
			values as HashSet<T> ?? new HashSet<T>(values);

		/// <summary>
		/// Returns null on a missing key instead of throwing, so a stored null and an absent key
		/// look the same.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static TValue? GetIfPresent<TKey, TValue>(this IDictionary<TKey, TValue> items, TKey key) where
			TValue : class =>
			items.TryGetValue(key, out var value) ? value : default;

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static IEnumerable<T?> MarkNotNull<T>(this IEnumerable<T?> values)
			where T : class =>
			values!;

		public static void AddRange<T>(this IList<T> collection, IEnumerable<T> items)
		{
			foreach (var item in items)
			{
				collection.Add(item);
			}
		}

		public static void PushRange<T>(this Stack<T> stack, IEnumerable<T> items)
		{
			foreach (var item in items)
			{
				stack.Push(item);
			}
		}

		public static IList<T> ToIList<T>(this IEnumerable<T> values) =>
			values.ToList();

		/// <summary>
		/// A List or array input is returned itself, so later changes by its owner stay visible;
		/// any other sequence is snapshotted into a new list.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static IReadOnlyList<T> AsReadOnly<T>(this IEnumerable<T> values) =>
			values as IReadOnlyList<T> ?? values.ToList();

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static IReadOnlyDictionary<TKey, TValue> AsReadonly<TKey, TValue>(
			this Dictionary<TKey, TValue> item) where TKey : notnull => item;

		/// <summary>
		/// Lazy; the first item for each key is yielded and later items with an equal key are
		/// skipped. With key = length, "a", "bb", "c" yields "a", "bb".
		/// </summary>
		public static IEnumerable<T> DistinctBy<T, TKey>(
			this IEnumerable<T> values,
			Func<T, TKey> keySelector)
		{
			var lookup = new HashSet<TKey>();
			foreach (var item in values)
			{
				var key = keySelector(item);
				if (lookup.Contains(key))
					continue;
				lookup.Add(key);
				yield return item;
			}
		}

		public static IReadOnlyCollection<T> AsReadonlyCollection<T>(this IEnumerable<T> values) =>
			values as IReadOnlyCollection<T> ?? values.ToList();

		/// <summary>
		/// Returns the zero-based position of the first match or -1, and stops enumerating at the
		/// match.
		/// </summary>
		public static int IndexWhere<T>(this IEnumerable<T> values, Func<T, bool> predicate)
		{
			var count = 0;
			foreach (var value in values)
			{
				if (predicate(value))
				{
					return count;
				}

				++count;
			}

			return -1;
		}

		/// <summary>
		/// The builder runs only on a miss, and its result is stored before being returned; nothing
		/// here locks.
		/// </summary>
		public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> values, TKey key, Func<TKey, TValue> valueBuilder)
		{
			if (values.TryGetValue(key, out var value))
			{
				return value;
			}

			value = valueBuilder(key);
			values.Add(key, value);
			return value;
		}

		public static TValue GetOrAddNew<TKey, TValue>(this IDictionary<TKey, TValue> values, TKey key) where
			TValue : new()
		{
			if (values.TryGetValue(key, out var value))
			{
				return value;
			}

			value = new TValue();
			values.Add(key, value);
			return value;
		}

		/// <summary>
		/// Sorts the whole sequence; OrderByDescending is stable, so among equal keys the earliest
		/// item wins. First throws InvalidOperationException on an empty sequence.
		/// </summary>
		public static TItem? MaxWhere<TItem, TKey>(this IEnumerable<TItem?> items, Func<TItem, TKey> keySelector)
			where TKey : IComparable<TKey> =>
			items!
				.OrderByDescending(keySelector)
				.First();

		public static IEnumerable<T> IntersectAll<T>(this IEnumerable<IEnumerable<T>> groups)
		{
			var items = groups.ToList();
			if (items.Count == 0)
			{
				return Enumerable.Empty<T>();
			}

			// The first group is copied into a set and narrowed in place by each later group:
			// {1,2,3}, {2,3,4}, {3,2} gives {2,3}, without duplicates.
			return items
				.Skip(1)
				.Aggregate(
					new HashSet<T>(items.First()),
					(current, value) =>
					{
						current.IntersectWith(value);
						return current;
					});
		}

		/// <summary>
		/// ToDictionary throws ArgumentException when two items give the same key.
		/// </summary>
		public static IReadOnlyDictionary<TKey, TValue> ToReadOnlyDictionary<TKey, TValue, TItem>(
			this IEnumerable<TItem?> items,
			Func<TItem, TKey> keySelector,
			Func<TItem, TValue> valueSelector)
			where TKey : notnull
			where TValue : notnull
			where TItem : notnull => items!.ToDictionary(keySelector, valueSelector);

		public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> values)
		{
			foreach (var item in values)
			{
				collection.Add(item);
			}
		}
	}
}
