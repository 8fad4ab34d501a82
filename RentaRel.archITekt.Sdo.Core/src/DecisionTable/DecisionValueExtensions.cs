using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.DecisionTable
{
    public static class DecisionValueExtensions
    {
        public static IEnumerable<DecisionValue> FilterDuplicates(this IEnumerable<DecisionValue> values)
        {
            // it is possible to have repeated keys in different dimensions
            // and then, we get duplicated decision values with the same paths. This causes problems down the stream.
            // The values obviously differ in the Id (DbId).
            // Here we remove the duplicates based on the keys, keeping the first value of each group.
            
            var l = values.ToList();
            
            // Each path pair is keyed by its key Ids, left path first and then top path. The array
            // comparer groups by content, so values with the same Ids in the same order count as
            // duplicates. A value with several path pairs is dropped if any of its pairs repeats
            // an earlier one.
            var hashes = l
                .SelectMany(v => v.Paths.Select(c => new
                {
                    Item = v,
                    KeyHash = KeyHash(c),
                }))
                .GroupBy(i => i.KeyHash, i => i.Item, StructuralEqualityComparer<int[]>.Default)
                .SelectMany(i => i.Skip(1))
                .ToHashSet();

            // The list is materialised once, so the filtering does not enumerate the source twice.
            // Except also drops any repeated references in the input.
            return l.Except(hashes);
        }

        private static int[] KeyHash(ValuePath valuePath)
        {
            // The order matters: the Ids {1,2} on the left and {3} on top give [1,2,3], which
            // differs from [3,1,2].
            return valuePath.LeftPath.Concat(valuePath.TopPath).Select(key => key.Id).ToArray();
        }
    }
}
