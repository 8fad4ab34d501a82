/*
 * Marks which aggregate descriptions can be reached from a starting set, walking either toward
 * producers or toward consumers. Each item is wrapped in a mark flag. The items are then linked
 * into a graph in which an item whose dependency path matches another item's absolute output
 * becomes that item's child. A stack-based depth-first walk from the selected start nodes sets
 * Marked on each node it reaches. Every item comes back with its flag, whether marked or not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Core.DependencyAnalysis;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.Analysis
{
  public static class MarkSweep
  {
    public static IEnumerable<MarkedData<AggregateDescription>> FromPathToParents(IEnumerable<AggregateDescription> items, string path)
    {
      // Walking Parents marks the matching items and, transitively, every item that produces
      // something they depend on.
      return MarkInternal(items, i => i.OutputPath == path, i => i.Parents);
    }

    public static IEnumerable<MarkedData<AggregateDescription>> FromNodesToChildren(IEnumerable<AggregateDescription> items, IEnumerable<AggregateGlobalId> nodes)
    {
      // Duplicate ids collapse, and each item's check becomes a set lookup.
      var startingSet        = nodes.ToHashSet();

      return MarkInternal(items, i => startingSet.Contains(i.GlobalUniqueId), i => i.Children);
    }

    private static IEnumerable<MarkedData<AggregateDescription>> MarkInternal(IEnumerable<AggregateDescription> items, Func<AggregateDescription, bool> startingNodeSelector, Func<INode<MarkedData<AggregateDescription>>, IEnumerable<INode<MarkedData<AggregateDescription>>>> childrenSelector)
    {
      var nodes           = items.Select(i => new MarkedData<AggregateDescription>(i)).ToList();
      var fileToNode      = NodeExtractor.FromParentRelationWithManyOutputs(nodes, 
                                                              i => i.Data.GlobalUniqueId.ToString(),
                                                              i => i.Data.AbsoluteOutputPaths,
                                                              i => i.Data.Dependencies.Select(j => j.FullPath));

      var currentNodes    = fileToNode.Where(i => startingNodeSelector(i.Value.Data)).ToStack();

      while (currentNodes.Count > 0)
      {
        var current = currentNodes.Pop();

        // A node can be pushed by two neighbours before it is popped, so the mark is checked again
        // here and each node is visited once.
        if (current.Value.Marked)
        {
          continue;
        }

        current.Value.Marked = true;

        currentNodes.PushRange(childrenSelector(current).Where(i => !i.Value.Marked));
      }

      return fileToNode.Unwrap();
    }


  }
}
