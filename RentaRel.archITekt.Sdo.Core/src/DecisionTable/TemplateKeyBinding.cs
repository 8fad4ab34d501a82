/*
 * Represents one dimension of a key binding as a set of alternative key paths, any one of which
 * satisfies the dimension. The DebuggerTypeProxy makes the debugger show DimensionBindingView,
 * which prints those paths as text, instead of the raw lists.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace RentaRel.archITekt.Sdo.Core.DecisionTable
{
    [DebuggerTypeProxy(typeof(DimensionBindingView))]
    public class DimensionBinding<TKey> where TKey : IDecisionKey
    {
        public IReadOnlyList<DecisionKeyPath<TKey>> AlternativePaths { get; set; }

        public bool HasPath(DecisionKeyPath<TKey> path)
        {
            // A path is accepted when any alternative matches it key by key under IsSameAs, so
            // with no alternatives nothing is accepted.
            return AlternativePaths.Any(i => i.IsMatching(path));
        }

        /// <summary>
        /// Also counts as empty when every alternative is itself a zero-length path.
        /// </summary>
        public bool IsEmpty => AlternativePaths.Count == 0 || AlternativePaths.All(i => i.IsEmpty);
    }

    internal class DimensionBindingView
    {
        public DimensionBindingView(object dimension)
        {
            // Alternatives are joined with " | " and the keys within one path with ", ", so keys
            // with values 1 and 2 in one path and 3 in another give "1, 2 | 3".
            AlternativePaths = string.Join(" | ", Inner());

            IEnumerable<string> Inner()
            {
                switch (dimension)
                {
                    case DimensionBinding<DecisionKey> _:
                        return ((DimensionBinding<DecisionKey>) dimension).AlternativePaths
                                                                          .Select(i => string.Join(", ",
                                                                                 i.Keys.Select(j =>
                                                                                     string.Format("{0}", j.Value))));
                    // DecisionKeyValue keys also show their Path in front of the value.
                    case DimensionBinding<DecisionKeyValue> _:
                        return ((DimensionBinding<DecisionKeyValue>)dimension).AlternativePaths
                                                                          .Select(i => string.Join(", ",
                                                                                 i.Keys.Select(j => 
                                                                                     string.Format("{0} {1}",j.Path,  j.Value))));
                    default:
                        // Any other type, including null, shows this marker instead of throwing.
                        return new[] { "!!Unknown type" };
                }
            }
        }

        public string AlternativePaths { get; }
    }
}
