/*
 * Describes groups of similar aggregates and turns entries into display text. Display names come
 * from each SimilarityLevel member's Description attribute and are read once into a table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core
{
    public class AggregateSimilarityGroup
    {
        public AggregateGlobalId AggregateId { get; set; }

        public IReadOnlyCollection<AggregateSimilarityEntry> Items { get; set; }
    }

    public class AggregateSimilarityEntry
    {
        public AggregateGlobalId AggregateId { get; set; }

        public SimilarityLevel Similarity { get; set; }
    }

    public static class AggregateSimilarityEntryExtensions
    {
        /// <summary>
        /// Every SimilarityLevel member must carry a DescriptionAttribute, or building this table
        /// throws.
        /// </summary>
        private static readonly IReadOnlyDictionary<SimilarityLevel, string> DisplayNames =
            Enum.GetValues(typeof(SimilarityLevel))
                .Cast<SimilarityLevel>()
                .ToDictionary(i => i, i => typeof(SimilarityLevel)
                    .GetMember(i.ToString())[0]
                    .GetCustomAttribute<DescriptionAttribute>()
                    .Description);

        public static string ToDisplayString(this IEnumerable<AggregateSimilarityEntry> entries)
        {
            // Example: ids A and B at one level and C at a lower one give "X: A, B. Y: C.", where
            // X and Y are the display names and each id is shown by its FullPath.
            var parts = from i in entries.GroupBy(i => i.Similarity).OrderByDescending(i => i.Key)
                        select $"{i.Key.ToDisplayName()}: {string.Join(", ", i.Select(j => j.AggregateId.FullPath))}.";

            return string.Join(" ", parts);
        }

        public static string ToDisplayName(this SimilarityLevel value) => DisplayNames[value];
    }
}
