/*
 * An ordered list of keys naming one route through a key hierarchy.
 */
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.archITekt.Sdo.Core.DecisionTable
{
    public class DecisionKeyPath<TKey> where TKey : IDecisionKey
    {
        public IReadOnlyList<TKey> Keys { get; set; }

        /// <summary>
        /// Matches only when both paths have the same length and each pair of keys satisfies
        /// IsSameAs position by position, so two empty paths match.
        /// </summary>
        public bool IsMatching(DecisionKeyPath<TKey> other)
        {
            var firstKeys = other.Keys;
            if (Keys.Count != other.Keys.Count) return false;
            return Keys.Zip(firstKeys, (a, b) => a.IsSameAs(b)).All(i => i);
        }

        public bool IsEmpty => Keys.Count == 0;
    }
}
