/*
 * Pairs each item with every other item whose key lies within a Levenshtein distance threshold.
 * The comparison is all-against-all, run in parallel, and results are streamed as they finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.Analysis
{
  public static class StringClustering
  {
    public static IEnumerable<SimilarityGroup<T>> FindSimilar<T>(IEnumerable<T> data, Func<T, string> keySelector, int threshold, CancellationToken token)
    {
      // Keys are computed once into a list that every parallel worker scans.
      var candidates = data.Select(i =>new {Key = keySelector.Invoke(i), Data = i}).ToList();

      // NotBuffered hands out groups as soon as each finishes, and without AsOrdered their order
      // is not the input order.
      return candidates
        .AsParallel()
        .WithCancellation(token)
        .WithMergeOptions(ParallelMergeOptions.NotBuffered)
        .Select(toCheck => 
          {
            var similar =  candidates
              .Where(i => !ReferenceEquals(i, toCheck))
              .Select(i => new StringDistanceData<T>
              {
                Distance = LevenshteinDistance.Compute(toCheck.Key, i.Key),
                Data = i.Data
              })
              .Where(i => i.Distance <= threshold)
              .TakeWhile(i => !token.IsCancellationRequested)
              .ToList();

            // Every item yields a group, even when Similar is empty.
            return new SimilarityGroup<T>
            {
              Item = toCheck.Data,
              Similar = similar,
            };
          }
        ).AsSequential();
    }
  }
}
