/*
 * Walks the dependant-aggregate graph of an AggregateDescription, passing a visited set down the
 * recursion so each node is expanded once and cycles end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core
{
	public static class AggregateDescriptionExtensions
	{
		/// <summary>
		/// Returns only the reachable leaves, those with no dependants, including the item itself
		/// if it has none.
		/// </summary>
		public static IEnumerable<AggregateDescription> Flatten(this AggregateDescription item)
		{
			return item.Flatten(false,
				new HashSet<AggregateDescription>());
		}

		/// <summary>
		/// Returns the item and every aggregate reachable through dependants, in depth-first
		/// preorder.
		/// </summary>
		public static IEnumerable<AggregateDescription> WithAllDependant(this AggregateDescription item)
		{
			return item.Flatten(true, 
				new HashSet<AggregateDescription>());
		}

		private static IEnumerable<AggregateDescription> Flatten(this
				AggregateDescription item,
			bool withSelf,
			ISet<AggregateDescription> lookup)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			if (lookup.Contains(item))
				yield break;

			lookup.Add(item);

			if (item.DependantAggregates == null)
				throw new InvalidOperationException("Null DependantAggregates.");

			if (item.DependantAggregates.Count == 0
			    | withSelf)
				yield return item;

			foreach (var i in item.DependantAggregates
				         .SelectMany(i => i.Flatten(withSelf, lookup)))
				yield return i;
		}

		public static IEnumerable<AggregateDescription>
			AllDependantAggregates(
				this AggregateDescription item)
		{
			return item.AllDependantAggregates(new HashSet<AggregateDescription>());
		}

		/// <summary>
		/// Unlike Flatten, a null item or a null dependant list ends the walk quietly, and the root
		/// itself isn't yielded: each node's direct dependants come first, then their descendants.
		/// </summary>
		public static IEnumerable<AggregateDescription>
			AllDependantAggregates(this AggregateDescription item, HashSet<AggregateDescription> lookup)
		{
			if (item == null)
				yield break;

			if (lookup.Contains(item))
				yield break;

			lookup.Add(item);
			if (item.DependantAggregates == null)
				yield break;

			foreach (var o in item.DependantAggregates)
				yield return o;

			foreach (var o in item.DependantAggregates
				         .SelectMany(i => i.AllDependantAggregates(lookup)))
				yield return o;
		}
	}
}
