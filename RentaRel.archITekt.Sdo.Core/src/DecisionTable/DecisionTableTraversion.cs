/*
 * Navigates a decision table's key trees by depth, using each axis's header list to find which
 * depth holds a given role. FindOutputs looks for the Output header on the left axis first and
 * falls back to the top axis only when the left has none; with neither it returns an empty
 * sequence. FindInputs gathers Input headers from both axes, left first.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Core.Transformations;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.DecisionTable
{
    internal static class DecisionTableTraversion
    {
        public static IEnumerable<DecisionKey> YieldLevel(this IEnumerable<DecisionKey> values, int depth)
        {
            return values.SelectMany(i => i.YieldLevelInternal(depth));
        }

        /// <summary>
        /// Depth 0 returns the key itself and depth 2 returns all grandchildren; branches shorter
        /// than the depth contribute nothing.
        /// </summary>
        static IEnumerable<DecisionKey> YieldLevelInternal(this DecisionKey value, int depth)
        {
            if (depth <= 0)
                return new[] {value};
            return value.Children.SelectMany(childKey => childKey.YieldLevelInternal(depth - 1));
        }

        public static IEnumerable<DecisionKey> FindOutputs(this DecisionTableModel table)
        {
            return FindByRole(table.LeftKeyNames, table.LeftKeys, KeyRole.Output) ??
                   FindByRole(table.TopKeyNames, table.TopKeys, KeyRole.Output) ??
                   Enumerable.Empty<DecisionKey>();
        }

        static IEnumerable<DecisionKey> FindByRole(IEnumerable<DecisionKeyHeader> headers,
                                                   IEnumerable<DecisionKey> keys,
                                                   KeyRole role)
        {
            // A header's position is used as the depth of its keys in the tree, so header order
            // must match tree levels. Returning null rather than an empty sequence lets the
            // caller's ?? chain go on to the other axis.
            var index = headers.IndexWhere(j => j.Role == role);
            if (index < 0) return null;
            return keys.YieldLevel(index);
        }

        public static IEnumerable<DecisionKeyHeader> FindInputs(this DecisionTableModel table)
        {
            return table.LeftKeyNames.Concat(table.TopKeyNames).Where(i => i.Role == KeyRole.Input);
        }
    }
}
