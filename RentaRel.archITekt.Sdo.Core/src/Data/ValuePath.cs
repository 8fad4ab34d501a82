/*
 * Holds two ordered lists of decision keys, a top path and a left path. It pairs them position by
 * position into ValuePathItem objects and also offers their combined set of keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Core.DecisionTable;

namespace RentaRel.archITekt.Sdo.Core.Data
{
	public class ValuePath
	{
		public IReadOnlyList<DecisionKey> TopPath { get; }
		public IReadOnlyList<DecisionKey> LeftPath { get; }

		/// <summary>
		/// Zip stops at the shorter list. With three top keys and two left keys it yields two
		/// items.
		/// </summary>
		public IEnumerable<ValuePathItem> Path => Enumerable
			.Zip(TopPath, LeftPath, (top, left) => new ValuePathItem(top, left));

		public ValuePath(IEnumerable<DecisionKey> topPath, IEnumerable<DecisionKey> leftPath)
		{
			// Both sequences are copied into lists, so later changes to the sources do not affect
			// the path. A null argument throws.
			TopPath = topPath?.ToList() ?? throw new ArgumentNullException(nameof(topPath));
			LeftPath = leftPath?.ToList() ?? throw new ArgumentNullException(nameof(leftPath));
		}

		/// <summary>
		/// Union drops duplicates, so a key found in both paths appears once.
		/// </summary>
		public IEnumerable<DecisionKey> AllKeys => TopPath.Union(LeftPath);
	}

	public class ValuePathItem
	{
		public ValuePathItem(DecisionKey top, DecisionKey left)
		{
			Top = top;
			Left = left;
		}

		public DecisionKey Top { get; }
		public DecisionKey Left { get; }
	}
}
